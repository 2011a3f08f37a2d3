using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the placeholder objects that stand where the game's scenes and prefabs would be: a GameObject with
/// one component whose serialized fields are filled with blank objects.
/// </summary>
public static class Placeholder
{
    /// <summary>A GameObject named name (under parent) with a T whose fields are filled; Awake/OnEnable run after
    /// the fill (or when the surrounding scene build ends).</summary>
    public static T Make<T>(string name, Transform parent = null) where T : Component => (T)Make(typeof(T), name, parent);

    /// <summary>A child Button named <paramref name="name"/> under parent, pressed into onClick.</summary>
    public static void AddButton(Transform parent, string name, UnityEngine.Events.UnityAction onClick) => Make<Button>(name, parent).onClick.AddListener(onClick);

    public static Component Make(Type type, string name, Transform parent = null) => EngineLoop.Deferred(() =>
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent, false);
        Component c = go.GetComponent(type) ?? go.AddComponent(type);
        Fill(c);
        return c;
    });

    /// <summary>Fills the component's serialized fields that are still null (public non-readonly without
    /// [NonSerialized], or [SerializeField]): GameObject or Component → a child named after the field; null
    /// elements of pre-sized arrays likewise (name + index); Sprite/Texture/Font/AudioClip/Material → a blank
    /// asset named after the field; fields named Prefab* → a blank prefab (an asset, not a child); arrays,
    /// lists, strings and [Serializable] classes → empty. Fields of MonoSingleton types stay null. Not recursive.</summary>
    public static void Fill(Component component)
    {
        EngineLoop.Deferred(() =>
        {
            for (Type t = component.GetType(); t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                        continue;
                    object value = f.GetValue(component);
                    if (value is IList list && f.FieldType.IsArray)
                    {
                        for (int i = 0; i < list.Count; i++)
                            if (list[i] == null || list[i] is UnityEngine.Object o && !o)
                                list[i] = Blank(f.FieldType.GetElementType(), f.Name + i, component.transform);
                    }
                    else if (value == null || value is UnityEngine.Object o && !o)
                        f.SetValue(component, Blank(f.FieldType, f.Name, component.transform));
                }
            return 0;
        });
    }

    static object Blank(Type type, string name, Transform parent)
    {
        if (type == typeof(string))
            return "";
        if (type.IsArray)
            return Array.CreateInstance(type.GetElementType(), 0);
        if (IsSingleton(type))
            return null;
        if (name.StartsWith("Prefab", StringComparison.OrdinalIgnoreCase) && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
        {
            GameObject prefab = EngineLoop.BuildAsset(() => new GameObject(name));
            return type == typeof(GameObject) ? prefab : Concrete(type) is Type c ? prefab.AddComponent(c) : null;
        }
        if (type == typeof(GameObject))
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }
        if (typeof(Component).IsAssignableFrom(type))
            return Concrete(type) is Type c ? Make(c, name, parent) : null;
        if (type == typeof(Sprite))
            return Sprite.Create(new Texture2D { name = name }, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
        if (new[] { typeof(Texture), typeof(Texture2D), typeof(Font), typeof(AudioClip), typeof(Material) }.Contains(type))
        {
            var asset = type == typeof(Material) ? new Material((Shader)null) : (UnityEngine.Object)Activator.CreateInstance(type == typeof(Texture) ? typeof(Texture2D) : type);
            asset.name = name;
            return asset;
        }
        bool list = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>);
        if (typeof(UnityEngine.Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type) || !type.IsSerializable || type.IsAbstract || type.IsValueType || type.Assembly == typeof(object).Assembly && !list)
            return null;
        return Activator.CreateInstance(type, true);
    }

    static Type Concrete(Type type)
    {
        if (!type.IsAbstract)
            return type;
        if (typeof(Graphic).IsAssignableFrom(type))
            return typeof(Image);
        if (type == typeof(Collider2D))
            return typeof(BoxCollider2D);
        return type == typeof(Component) || type == typeof(Behaviour) ? typeof(Transform) : null;
    }

    static bool IsSingleton(Type type)
    {
        for (Type t = type; t != null; t = t.BaseType)
            if (t.IsGenericType && t.GetGenericTypeDefinition().Name == "MonoSingleton`1")
                return true;
        return false;
    }
}
