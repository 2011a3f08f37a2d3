// Stand-in for the Unity engine (GameObject, Component, Behaviour, Transform, RectTransform), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public sealed class GameObject : Object
{
    [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
    [NonSerialized] internal bool m_Active = true, m_Asset, m_Building, m_DontDestroy, m_Live;
    [NonSerialized] readonly Transform m_Transform;
    public int layer;
    /// <summary>
    /// Any string is accepted as a tag here; Unity throws when a tag not defined in the project's
    /// tag list is set.
    /// </summary>
    public string tag = "Untagged";

    public GameObject(string name)
    {
        this.name = name;
        m_Asset = EngineLoop.s_AssetMode;
        m_Building = EngineLoop.s_Deferred != null;
        EngineLoop.s_Deferred?.Add(this);
        // Every GameObject gets a RectTransform here, so GetComponent<RectTransform>() finds one
        // on any object; Unity gives a plain Transform unless one is asked for.
        m_Transform = new RectTransform { m_GameObject = this };
        m_Components.Add(m_Transform);
        EngineLoop.s_Objects.Add(this);
        m_Live = IsLiveNow;
    }

    public Transform transform => m_Transform;
    public GameObject gameObject => this;
    public bool activeSelf => m_Active;
    public bool activeInHierarchy => m_Active && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy);
    GameObject Root => m_Transform.root.gameObject;
    internal bool IsAsset => Root.m_Asset;
    internal bool IsLiveNow => !m_Destroyed && activeInHierarchy && !Root.m_Asset && !Root.m_Building;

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
        // Only the first type each RequireComponent names gets added; Unity adds every type the
        // attribute names.
        foreach (RequireComponent rc in type.GetCustomAttributes<RequireComponent>(true))
            if (GetComponent(rc.m_Type0) == null)
                AddComponent(rc.m_Type0);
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

    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
    {
        bool found = false;
        foreach (Component c in m_Components.ToArray())
            if (c is MonoBehaviour mb && !c.m_Destroyed)
                found |= mb.CallMagic(methodName, value);
        if (!found && options == SendMessageOptions.RequireReceiver)
            Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }
}

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

public class Component : Object
{
    [NonSerialized] internal GameObject m_GameObject;
    public GameObject gameObject => m_GameObject;
    public Transform transform => m_GameObject?.transform;
    internal override string GetName() => m_GameObject?.name ?? "";
    internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; }
    public bool CompareTag(string t) => m_GameObject.tag == t;
    public T GetComponent<T>() => m_GameObject.GetComponent<T>();
    public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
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

/// <summary>No layout: position = parent.position + localPosition; rotation is not kept (nothing reads it).</summary>
public class Transform : Component, IEnumerable
{
    [NonSerialized] internal Transform m_Parent;
    [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();
    public Vector3 localPosition, localScale = Vector3.one;

    public Transform parent { get => m_Parent; set => SetParent(value, true); }
    public Transform root => m_Parent == null ? this : m_Parent.root;
    public int childCount => m_Children.Count;
    public Vector3 position
    {
        get => m_Parent == null ? localPosition : m_Parent.position + localPosition;
        set => localPosition = m_Parent == null ? value : value - m_Parent.position;
    }

    public void SetParent(Transform p) => SetParent(p, true);
    public void SetParent(Transform p, bool worldPositionStays)
    {
        if (p == m_Parent)
            return;
        Vector3 world = position;
        m_Parent?.m_Children.Remove(this);
        m_Parent = p;
        p?.m_Children.Add(this);
        // Only position is kept; localScale is left as it was, whereas Unity also changes local
        // scale so world scale holds.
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
    public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    public IEnumerator GetEnumerator() => m_Children.ToList().GetEnumerator();

    public Transform Find(string n)
    {
        Transform t = this;
        foreach (string part in n.Split('/'))
            if ((t = t.m_Children.FirstOrDefault(c => c.name == part)) == null)
                return null;
        return t;
    }

    /// <summary>
    /// Does nothing here, whereas Unity turns the transform by the given Euler angles.
    /// </summary>
    public void Rotate(float xAngle, float yAngle, float zAngle) { }
}

public sealed class RectTransform : Transform
{
    public Vector2 sizeDelta = new Vector2(100, 100);
    /// <summary>
    /// Just localPosition's x and y here; in Unity it is the pivot's offset from the anchors, which
    /// usually differs from localPosition.
    /// </summary>
    public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
}
