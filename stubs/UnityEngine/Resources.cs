// Stand-in for the Unity engine (Resources, the asset types, AssetBundle, Caching, Hash128), written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace UnityEngine;

public class TextAsset : Object
{
    [NonSerialized] internal byte[] m_Bytes = new byte[0];
    public TextAsset() { }
    public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
    public string text => Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF');
    public byte[] bytes => m_Bytes;
    public override string ToString() => text;
}

public class Texture : Object
{
    public virtual int width { get; set; } = 64;
    public virtual int height { get; set; } = 64;
}

public sealed class Texture2D : Texture
{
    public Texture2D() { }
    public Texture2D(int width, int height) { this.width = width; this.height = height; }
}

public sealed class Sprite : Object
{
    public Texture2D texture { get; private set; }
    public Rect rect { get; private set; } = new Rect(0, 0, 64, 64);
    public Vector2 pivot { get; private set; }
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
        new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name ?? "" };
}

public sealed class Font : Object
{
    public Font() { }
    public Font(string name) { this.name = name; }
}

public sealed class AudioClip : Object
{
    /// <summary>Settable here (read-only in Unity): how long the stand-in "plays" it.</summary>
    public float length { get; set; } = 1f;
}

public class Shader : Object
{
    public static Shader Find(string name) => new Shader { name = name };
}

public class Material : Object
{
    public Shader shader;
    public Color color = Color.white;
    public Material(Shader shader) { this.shader = shader; }
    public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }
}

/// <summary>Text assets from files under &lt;BaseDirectory&gt;/Resources (any extension); GameObject prefabs and
/// other assets from host registrations; a blank named Sprite/Texture/Font/AudioClip/Material where a file or a
/// registration exists; null otherwise.</summary>
public class Resources
{
    static readonly Dictionary<string, object> s_Registered = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
    static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();
    static readonly string[] s_Images = { ".png", ".jpg", ".jpeg", ".psd", ".tga" }, s_Sounds = { ".wav", ".mp3", ".ogg" }, s_Fonts = { ".ttf", ".otf" };

    /// <summary>Host API: a prefab template at path (marked as an asset: no scene, no lifecycle).</summary>
    public static void RegisterPrefab(string path, GameObject prefab)
    {
        Object.MarkAsAsset(prefab);
        s_Registered[path] = prefab;
    }

    /// <summary>Host API: a prefab built on first Load, with everything build creates made an asset.</summary>
    public static void RegisterPrefab(string path, Func<GameObject> build) => s_Registered[path] = build;

    /// <summary>Host API: an asset at path; null means "a blank asset of whatever type is asked for".</summary>
    public static void RegisterAsset(string path, Object asset = null) => s_Registered[path] = (object)asset ?? typeof(Object);

    public static Object Load(string path) => Load(path, typeof(Object));
    public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
    public static Object Load(string path, Type systemTypeInstance)
    {
        Type type = systemTypeInstance;
        if (s_Registered.TryGetValue(path, out object reg))
        {
            if (reg is Func<GameObject> build)
                s_Registered[path] = reg = EngineLoop.BuildAsset(build);
            if (reg is GameObject go && typeof(Component).IsAssignableFrom(type))
                return go.GetComponent(type);
            if (reg is Object o && type.IsInstanceOfType(o))
                return o;
            if (reg is Type)
                return Blank(path, type == typeof(Object) ? typeof(Texture2D) : type, null);
        }
        string file = FindFile(path);
        return file == null ? null : Blank(path, type, file);
    }

    static Object Blank(string path, Type type, string file)
    {
        string ext = Path.GetExtension(file ?? "").ToLowerInvariant();
        if (type == typeof(Object))
            type = s_Images.Contains(ext) ? typeof(Texture2D) : s_Sounds.Contains(ext) ? typeof(AudioClip) : s_Fonts.Contains(ext) ? typeof(Font) : ext == ".mat" ? typeof(Material) : typeof(TextAsset);
        if (type == typeof(Texture))
            type = typeof(Texture2D);
        if (!(new[] { typeof(TextAsset), typeof(Texture2D), typeof(Sprite), typeof(Font), typeof(AudioClip), typeof(Material) }.Contains(type)))
            return null;
        var key = (path.ToLowerInvariant(), type);
        if (s_Cache.TryGetValue(key, out Object cached) && cached)
            return cached;
        string name = Path.GetFileName(path);
        Object asset = type == typeof(TextAsset) ? new TextAsset { m_Bytes = file != null ? File.ReadAllBytes(file) : new byte[0] }
            : type == typeof(Sprite) ? Sprite.Create(new Texture2D { name = name }, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f))
            : type == typeof(Material) ? new Material((Shader)null)
            : (Object)Activator.CreateInstance(type);
        asset.name = name;
        return s_Cache[key] = asset;
    }

    static string FindFile(string path)
    {
        string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
        if (!Directory.Exists(dir))
            return null;
        var options = new EnumerationOptions { MatchCasing = MatchCasing.CaseInsensitive };
        return Directory.EnumerateFiles(dir, Path.GetFileName(path) + ".*", options).FirstOrDefault(f => !f.EndsWith(".meta"));
    }

    public static AsyncOperation UnloadUnusedAssets()
    {
        var op = new AsyncOperation();
        op.Complete();
        return op;
    }
}

[Serializable]
public struct Hash128
{
    ulong m_U64_0, m_U64_1;
    public Hash128(uint u32_0, uint u32_1, uint u32_2, uint u32_3) { m_U64_0 = (ulong)u32_0 << 32 | u32_1; m_U64_1 = (ulong)u32_2 << 32 | u32_3; }
    public bool isValid => m_U64_0 != 0 || m_U64_1 != 0;
    public static Hash128 Parse(string hashString)
    {
        string h = (hashString ?? "").Trim().PadLeft(32, '0');
        h = h.Substring(h.Length - 32);
        return new Hash128 { m_U64_0 = Convert.ToUInt64(h.Substring(0, 16), 16), m_U64_1 = Convert.ToUInt64(h.Substring(16), 16) };
    }
    public override string ToString() => m_U64_0.ToString("x16") + m_U64_1.ToString("x16");
    public static bool operator ==(Hash128 a, Hash128 b) => a.m_U64_0 == b.m_U64_0 && a.m_U64_1 == b.m_U64_1;
    public static bool operator !=(Hash128 a, Hash128 b) => !(a == b);
    public override bool Equals(object o) => o is Hash128 h && h == this;
    public override int GetHashCode() => HashCode.Combine(m_U64_0, m_U64_1);
}

public sealed class Caching
{
    public static bool ready => true;
    static string Dir => Path.Combine(Application.persistentDataPath, "Cache");
    internal static string PathFor(string url, Hash128 hash) => Path.Combine(Dir, Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(url))).Substring(0, 16) + "_" + hash);
    public static bool IsVersionCached(string url, Hash128 hash) => File.Exists(PathFor(url, hash));
    public static bool IsVersionCached(string url, int version) => IsVersionCached(url, new Hash128(0, 0, 0, (uint)version));
    public static bool ClearCache()
    {
        if (Directory.Exists(Dir))
            Directory.Delete(Dir, true);
        return true;
    }
}

/// <summary>The stand-in's bundle is JSON: {"assets": {"&lt;name&gt;": {"text": "..."} | {"prefab": "&lt;path registered
/// with Resources.RegisterPrefab&gt;"}}}; a top-level {"prefab": "&lt;path&gt;"} answers every name with that prefab.</summary>
public sealed class AssetBundle : Object
{
    readonly Dictionary<string, JsonNode> m_Assets = new Dictionary<string, JsonNode>(StringComparer.OrdinalIgnoreCase);
    string m_Prefab;

    public static AssetBundle LoadFromMemory(byte[] binary)
    {
        try
        {
            var root = (JsonObject)JsonNode.Parse(binary);
            var b = new AssetBundle { m_Prefab = (string)root["prefab"] };
            foreach (var a in root["assets"] as JsonObject ?? new JsonObject())
                b.m_Assets[a.Key] = a.Value;
            return b;
        }
        catch (Exception)
        {
            Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
            return null;
        }
    }

    public string[] GetAllAssetNames() => (m_Prefab != null ? new[] { m_Prefab } : m_Assets.Keys.ToArray()).Select(k => k.ToLowerInvariant()).ToArray();
    public bool Contains(string name) => m_Prefab != null || Key(name) != null;
    string Key(string name) => m_Assets.Keys.FirstOrDefault(k => k.Equals(name, StringComparison.OrdinalIgnoreCase) || Path.GetFileNameWithoutExtension(k).Equals(name, StringComparison.OrdinalIgnoreCase));

    public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
    public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
    public Object LoadAsset(string name, Type type)
    {
        JsonNode entry = Key(name) is string k ? m_Assets[k] : null;
        string prefab = m_Prefab ?? (string)entry?["prefab"];
        Object asset = prefab != null ? Resources.Load(prefab, typeof(GameObject))
            : entry != null ? new TextAsset((string)entry["text"] ?? "") { name = Path.GetFileNameWithoutExtension(Key(name)) } : null;
        return asset != null && type.IsInstanceOfType(asset) ? asset : null;
    }
    public void Unload(bool unloadAllLoadedObjects) => m_Destroyed = true;
}
