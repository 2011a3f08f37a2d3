// Stand-in for the Unity engine (PlayerPrefs kept in a JSON file, JsonUtility with Unity's field rules), written for this project.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine;

/// <summary>Kept in Application.persistentDataPath/PlayerPrefs.json ({"key": "i:5" | "s:text"}), written on every change.</summary>
public class PlayerPrefs
{
    static Dictionary<string, string> s_Values;
    static string s_File;

    static Dictionary<string, string> Values
    {
        get
        {
            string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            if (s_Values == null || s_File != file)
            {
                s_File = file;
                s_Values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
            }
            return s_Values;
        }
    }

    static void Set(string key, string value)
    {
        Values[key] = value;
        Save();
    }

    static string Get(string key, char kind) => Values.TryGetValue(key, out string v) && v.Length > 1 && v[0] == kind ? v.Substring(2) : null;

    /// <summary>
    /// Only int and string values are kept in this stub, while Unity's PlayerPrefs also stores
    /// floats through SetFloat and GetFloat.
    /// </summary>
    public static void SetInt(string key, int value) => Set(key, "i:" + value.ToString(CultureInfo.InvariantCulture));
    public static void SetString(string key, string value) => Set(key, "s:" + value);
    public static int GetInt(string key) => GetInt(key, 0);
    public static int GetInt(string key, int defaultValue) => Get(key, 'i') is string s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;
    public static string GetString(string key) => GetString(key, "");
    public static string GetString(string key, string defaultValue) => Get(key, 's') ?? defaultValue;
    public static bool HasKey(string key) => Values.ContainsKey(key);
    public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
    public static void Save() => File.WriteAllText(s_File ?? Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
    internal static void Reset() => s_Values = null;
}

/// <summary>Unity's rules: public or [SerializeField] instance fields (not readonly/[NonSerialized]) of primitives,
/// strings, enums (as numbers), arrays, List&lt;T&gt; and [Serializable] classes/structs.</summary>
public static class JsonUtility
{
    /// <summary>
    /// Only reading is offered in this stub, while Unity's JsonUtility also writes objects with
    /// ToJson.
    /// </summary>
    public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
    public static object FromJson(string json, Type type)
    {
        if (string.IsNullOrEmpty(json))
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        if (typeof(Object).IsAssignableFrom(type))
            throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
        object obj = Activator.CreateInstance(type, true);
        Populate(obj, JsonNode.Parse(json) as JsonObject ?? throw new ArgumentException("JSON parse error: Invalid value."));
        return obj;
    }

    public static void FromJsonOverwrite(string json, object objectToOverwrite)
    {
        if (!string.IsNullOrEmpty(json))
            Populate(objectToOverwrite, JsonNode.Parse(json) as JsonObject);
    }

    static IEnumerable<FieldInfo> Fields(Type type)
    {
        var chain = new List<Type>();
        for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(MonoBehaviour) && t != typeof(ValueType); t = t.BaseType)
            chain.Insert(0, t);
        return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && Supported(f.FieldType));
    }

    static bool Supported(Type t)
    {
        if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            return true;
        if (t.IsArray)
            return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Supported(t.GetElementType());
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            return Supported(t.GetGenericArguments()[0]);
        return t.IsSerializable && t.Assembly != typeof(object).Assembly && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t);
    }

    static void Populate(object obj, JsonObject node)
    {
        foreach (FieldInfo f in Fields(obj.GetType()))
            if (node.TryGetPropertyValue(f.Name, out JsonNode n) && !typeof(Object).IsAssignableFrom(f.FieldType))
                f.SetValue(obj, FromNode(n, f.FieldType, f.GetValue(obj)));
    }

    static object FromNode(JsonNode n, Type type, object existing)
    {
        if (n == null)
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        if (type == typeof(string))
            return n is JsonValue sv && sv.TryGetValue(out string s) ? s : n.ToJsonString();
        if (type == typeof(bool))
            return n.GetValue<bool>();
        if (type.IsEnum)
            return n is JsonValue ev && ev.TryGetValue(out string name) ? Enum.Parse(type, name) : Enum.ToObject(type, n.GetValue<long>());
        if (type.IsPrimitive)
        {
            var jv = (JsonValue)n;
            if (jv.TryGetValue(out long l) && type != typeof(float) && type != typeof(double))
                return Convert.ChangeType(l, type);
            return Convert.ChangeType(jv.TryGetValue(out double d) ? d : double.Parse(jv.GetValue<string>(), CultureInfo.InvariantCulture), type, CultureInfo.InvariantCulture);
        }
        if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            Type et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            var items = ((JsonArray)n).Select(e => FromNode(e, et, null)).ToList();
            if (type.IsArray)
            {
                Array a = Array.CreateInstance(et, items.Count);
                for (int i = 0; i < items.Count; i++)
                    a.SetValue(items[i], i);
                return a;
            }
            var list = (IList)Activator.CreateInstance(type);
            foreach (object e in items)
                list.Add(e);
            return list;
        }
        object obj = existing ?? Activator.CreateInstance(type, true);
        Populate(obj, (JsonObject)n);
        return obj;
    }
}
