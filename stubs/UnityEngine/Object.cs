// Stand-in for the Unity engine (UnityEngine.Object: life, destroy, instantiate as a deep clone), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine;

public class Object
{
    [NonSerialized] string m_Name = "";
    [NonSerialized] internal bool m_Destroyed;
    [NonSerialized] static int s_NextId;
    [NonSerialized] readonly int m_Id = ++s_NextId;

    public string name { get => GetName(); set => SetName(value); }
    public HideFlags hideFlags { get; set; }
    internal virtual string GetName() => m_Name;
    internal virtual void SetName(string value) => m_Name = value ?? "";
    public override string ToString() => name + " (" + GetType().FullName + ")";
    public override int GetHashCode() => m_Id;
    public override bool Equals(object other) => other is Object o ? this == o : other == null && m_Destroyed;

    static bool IsNull(Object o) => (object)o == null || o.m_Destroyed;
    public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => !IsNull(o);

    public static void Destroy(Object obj) => Destroy(obj, 0f);
    public static void Destroy(Object obj, float t)
    {
        if ((obj as GameObject ?? (obj as Component)?.gameObject)?.IsAsset == true)
            Debug.LogError("Destroying assets is not permitted to avoid data loss.");
        else if (!IsNull(obj))
            EngineLoop.ScheduleDestroy(obj, t);
    }
    /// <summary>
    /// There is no asset check here, so an asset passed in is destroyed. Unity refuses with an
    /// error unless destroying assets is explicitly allowed.
    /// </summary>
    public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);

    public static void DontDestroyOnLoad(Object target)
    {
        GameObject go = target as GameObject ?? (target as Component)?.gameObject;
        // The root of the hierarchy is marked here, even when a child is passed. Unity applies
        // DontDestroyOnLoad only to root objects and logs a warning for a child.
        if (go != null)
            go.transform.root.gameObject.m_DontDestroy = true;
    }

    public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();
    public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object => FindObjectsOfType(typeof(T), includeInactive).Cast<T>().ToArray();
    public static Object[] FindObjectsOfType(Type type, bool includeInactive = false) =>
        EngineLoop.s_Objects.Where(go => !go.m_Destroyed && !go.IsAsset && (includeInactive || go.activeInHierarchy))
            .SelectMany(go => new Object[] { go }.Concat(go.m_Components)).Where(o => type.IsInstanceOfType(o) && !o.m_Destroyed).ToArray();

    public static T Instantiate<T>(T original, Transform parent = null, bool worldPositionStays = false) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
    public static Object Instantiate(Object original) => Instantiate(original, null, false);

    /// <summary>A deep clone: every component's serialized fields are copied, Object references inside the
    /// cloned hierarchy point to the clones; Awake/OnEnable run on the clones that are active.</summary>
    public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
    {
        if (IsNull(original))
            throw new ArgumentException("The Object you want to instantiate is null.");
        GameObject source = original as GameObject ?? (original as Component)?.gameObject;
        if (source == null)
        {
            Object copy = (Object)CloneFields(original, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), true);
            copy.name = original.name + "(Clone)";
            return copy;
        }
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        GameObject root = CloneShell(source, null, map);
        root.name = source.name + "(Clone)";
        foreach (var pair in map.ToArray())
            if (pair.Key is Component c)
                CopyFields(c, (Component)pair.Value, map, c.GetType().Assembly == typeof(Object).Assembly);
        if (parent != null)
            root.transform.SetParent(parent, worldPositionStays);
        root.m_Building = EngineLoop.s_Deferred != null;
        root.m_Asset = EngineLoop.s_AssetMode;
        root.UpdateLive();
        return (Object)map[original];
    }

    static GameObject CloneShell(GameObject src, Transform parent, Dictionary<object, object> map)
    {
        var go = new GameObject(src.name) { m_Active = src.m_Active, layer = src.layer, tag = src.tag };
        go.m_Building = parent == null;
        go.m_Live = false;
        map[src] = go;
        map[src.transform] = go.transform;
        if (parent != null)
            go.transform.SetParent(parent, false);
        foreach (Component c in src.m_Components)
            if (!(c is Transform) && !c.m_Destroyed)
                map[c] = go.AttachComponent(c.GetType(), false);
        foreach (Transform child in src.transform.m_Children.ToArray())
            CloneShell(child.gameObject, go.transform, map);
        return go;
    }

    // Unity's serialized state: for engine types every field not [NonSerialized]; for game types public or
    // [SerializeField] fields that are not readonly/[NonSerialized]. Unsupported values keep the clone's own.
    static void CopyFields(object src, object dst, Dictionary<object, object> map, bool engineType, int depth = 0)
    {
        for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                bool engine = engineType || t.Assembly == typeof(Object).Assembly;
                if (f.IsNotSerialized || f.IsInitOnly && !engine || !engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                    continue;
                if (CopyValue(f.GetValue(src), f.FieldType, map, depth, out object v))
                    f.SetValue(dst, v);
            }
        }
    }

    static bool CopyValue(object v, Type type, Dictionary<object, object> map, int depth, out object result)
    {
        result = v;
        if (v == null)
            return type == typeof(string) || typeof(Object).IsAssignableFrom(type);
        if (v is string || type.IsPrimitive || type.IsEnum)
            return true;
        if (v is Object o)
        {
            result = map.TryGetValue(o, out object m) ? m : o;
            return true;
        }
        if (v is Delegate || depth > 10)
            return false;
        if (v is UnityEventBase ev)
        {
            result = ev.CloneRemapped(map);
            return true;
        }
        if (v is Array arr)
        {
            Type et = arr.GetType().GetElementType();
            Array copy = Array.CreateInstance(et, arr.Length);
            for (int i = 0; i < arr.Length; i++)
                if (CopyValue(arr.GetValue(i), et, map, depth + 1, out object e))
                    copy.SetValue(e, i);
            result = copy;
            return true;
        }
        Type vt = v.GetType();
        if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
        {
            Type et = vt.GetGenericArguments()[0];
            var list = (IList)Activator.CreateInstance(vt);
            foreach (object item in (IList)v)
                list.Add(CopyValue(item, et, map, depth + 1, out object e) ? e : null);
            result = list;
            return true;
        }
        if (vt.IsValueType && vt.Assembly == typeof(Object).Assembly)
            return true;
        if (!vt.IsSerializable || vt.Assembly == typeof(object).Assembly)
            return false;
        result = CloneFields(v, map, false, depth + 1);
        return true;
    }

    static object CloneFields(object src, Dictionary<object, object> map, bool engineType, int depth = 0)
    {
        object dst = RuntimeHelpers.GetUninitializedObject(src.GetType());
        try { dst = Activator.CreateInstance(src.GetType(), true); } catch (MissingMethodException) { }
        for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsNotSerialized && CopyValue(f.GetValue(src), f.FieldType, map, depth, out object v))
                    f.SetValue(dst, v);
        return dst;
    }
}

[Flags]
public enum HideFlags { HideInHierarchy = 1 }
