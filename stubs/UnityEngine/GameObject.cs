// Stand-in for the Unity engine (GameObject, Component, Behaviour, Transform, RectTransform), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public sealed class GameObject : Object
{
    [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
    [NonSerialized] internal bool m_Active = true, m_Asset, m_Building, m_DontDestroy, m_Live;
    [NonSerialized] readonly Transform m_Transform;
    public int layer;
    public string tag = "Untagged";

    public GameObject() : this("New Game Object") { }
    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        m_Asset = EngineLoop.s_AssetMode;
        m_Building = EngineLoop.s_Deferred != null;
        EngineLoop.s_Deferred?.Add(this);
        m_Transform = new RectTransform { m_GameObject = this };
        m_Components.Add(m_Transform);
        EngineLoop.s_Objects.Add(this);
        m_Live = IsLiveNow;
        foreach (Type t in components)
            AddComponent(t);
    }

    public Transform transform => m_Transform;
    public GameObject gameObject => this;
    public bool activeSelf => m_Active;
    public bool activeInHierarchy => m_Active && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy);
    public Scene scene => Root.m_DontDestroy ? new Scene("DontDestroyOnLoad", -1) : SceneManager.GetActiveScene();
    GameObject Root => m_Transform.root.gameObject;
    internal bool IsAsset => Root.m_Asset;
    internal bool IsLiveNow => !m_Destroyed && activeInHierarchy && !Root.m_Asset && !Root.m_Building;
    public bool CompareTag(string t) => tag == t;

    public void SetActive(bool value)
    {
        if (m_Active == value)
            return;
        m_Active = value;
        UpdateLive();
    }

    // Runs Awake/OnEnable or OnDisable on the subtree's components whose live state (active in hierarchy,
    // not an asset, not being built) changed.
    internal void UpdateLive()
    {
        if (m_Destroyed)
            return;
        if (IsLiveNow != m_Live)
        {
            m_Live = !m_Live;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour mb && !c.m_Destroyed)
                    mb.SetLive(m_Live);
        }
        foreach (Transform child in m_Transform.m_Children.ToArray())
            child.gameObject.UpdateLive();
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type type)
    {
        foreach (RequireComponent rc in type.GetCustomAttributes<RequireComponent>(true))
            foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                if (req != null && GetComponent(req) == null)
                    AddComponent(req);
        return typeof(Transform).IsAssignableFrom(type) ? m_Transform : AttachComponent(type, true);
    }

    internal Component AttachComponent(Type type, bool lifecycle)
    {
        var c = (Component)Activator.CreateInstance(type, true);
        c.m_GameObject = this;
        m_Components.Add(c);
        if (lifecycle && m_Live && c is MonoBehaviour mb)
            mb.SetLive(true);
        return c;
    }

    public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
    public Component GetComponent(Type type) => GetComponents(type).FirstOrDefault();
    public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
    public Component[] GetComponents(Type type) => m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray();
    public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
    public Component GetComponentInChildren(Type type, bool includeInactive = false) => GetComponentsInChildren(type, includeInactive).FirstOrDefault();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
    public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
    {
        if (!includeInactive && !activeInHierarchy)
            return new Component[0];
        return GetComponents(type).Concat(m_Transform.m_Children.SelectMany(c => c.gameObject.GetComponentsInChildren(type, includeInactive))).ToArray();
    }
    public T GetComponentInParent<T>(bool includeInactive = false) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
    public T[] GetComponentsInParent<T>(bool includeInactive = false)
    {
        var list = new List<T>();
        for (Transform t = m_Transform; t != null; t = t.parent)
            if (includeInactive || t.gameObject.activeInHierarchy)
                list.AddRange(t.gameObject.GetComponents<T>());
        return list.ToArray();
    }

    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
    {
        bool found = false;
        foreach (Component c in m_Components.ToArray())
            if (c is MonoBehaviour mb && !c.m_Destroyed)
                found |= mb.CallMagic(methodName, value);
        if (!found && options == SendMessageOptions.RequireReceiver)
            Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }

    public static GameObject Find(string name)
    {
        string[] parts = name.TrimStart('/').Split('/', 2);
        foreach (GameObject go in EngineLoop.s_Objects.ToArray())
            if (!go.m_Destroyed && !go.IsAsset && go.activeInHierarchy && go.name == parts[0] && (parts.Length == 1 || go.m_Transform.parent == null))
                if ((parts.Length == 1 ? go : go.m_Transform.Find(parts[1])?.gameObject) is GameObject found && found.activeInHierarchy)
                    return found;
        return null;
    }
}

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

public class Component : Object
{
    [NonSerialized] internal GameObject m_GameObject;
    public GameObject gameObject => m_GameObject;
    public Transform transform => m_GameObject?.transform;
    public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
    internal override string GetName() => m_GameObject?.name ?? "";
    internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; }
    public bool CompareTag(string t) => m_GameObject.tag == t;
    public T GetComponent<T>() => m_GameObject.GetComponent<T>();
    public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
    public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
    public Component GetComponentInChildren(Type type, bool includeInactive = false) => m_GameObject.GetComponentInChildren(type, includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>(bool includeInactive = false) => m_GameObject.GetComponentInParent<T>(includeInactive);
    public T[] GetComponentsInParent<T>(bool includeInactive = false) => m_GameObject.GetComponentsInParent<T>(includeInactive);
    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_GameObject.SendMessage(methodName, value, options);
}

public class Behaviour : Component
{
    [SerializeField] bool m_Enabled = true;
    public bool enabled
    {
        get => m_Enabled;
        set
        {
            m_Enabled = value;
            if (this is MonoBehaviour mb && m_GameObject != null && m_GameObject.m_Live && !m_Destroyed)
                mb.SetEnabledState(value);
        }
    }
    public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
}

public enum Space { World, Self }

/// <summary>No layout: position = parent.position + localPosition.</summary>
public class Transform : Component, IEnumerable
{
    [NonSerialized] internal Transform m_Parent;
    [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();
    public Vector3 localPosition, localScale = Vector3.one;
    public Quaternion localRotation = Quaternion.identity;

    public Transform parent { get => m_Parent; set => SetParent(value, true); }
    public Transform root => m_Parent == null ? this : m_Parent.root;
    public int childCount => m_Children.Count;
    public Vector3 position
    {
        get => m_Parent == null ? localPosition : m_Parent.position + localPosition;
        set => localPosition = m_Parent == null ? value : value - m_Parent.position;
    }
    public Quaternion rotation { get => m_Parent == null ? localRotation : m_Parent.rotation * localRotation; set => localRotation = value; }
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

    public void SetParent(Transform p) => SetParent(p, true);
    public void SetParent(Transform p, bool worldPositionStays)
    {
        if (p == m_Parent)
            return;
        Vector3 world = position;
        m_Parent?.m_Children.Remove(this);
        m_Parent = p;
        p?.m_Children.Add(this);
        if (worldPositionStays)
            position = world;
        gameObject.UpdateLive();
    }

    public Transform GetChild(int index) => m_Children[index];
    public int GetSiblingIndex() => m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this);
    public void SetSiblingIndex(int index)
    {
        if (m_Parent == null)
            return;
        m_Parent.m_Children.Remove(this);
        m_Parent.m_Children.Insert(Math.Clamp(index, 0, m_Parent.m_Children.Count), this);
    }
    public void SetAsFirstSibling() => SetSiblingIndex(0);
    public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    public bool IsChildOf(Transform p) => this == p || m_Parent != null && m_Parent.IsChildOf(p);
    public IEnumerator GetEnumerator() => m_Children.ToList().GetEnumerator();

    public Transform Find(string n)
    {
        Transform t = this;
        foreach (string part in n.Split('/'))
            if ((t = t.m_Children.FirstOrDefault(c => c.name == part)) == null)
                return null;
        return t;
    }

    public void Rotate(float xAngle, float yAngle, float zAngle) => localRotation *= Quaternion.Euler(xAngle, yAngle, zAngle);
    public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) => Rotate(eulers.x, eulers.y, eulers.z);
}

public sealed class RectTransform : Transform
{
    public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);
    public Vector2 sizeDelta = new Vector2(100, 100);
    public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
}
