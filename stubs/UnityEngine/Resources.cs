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
    public override string ToString() => text;
}

public class Texture : Object { }

public sealed class Texture2D : Texture
{
    public Texture2D() { }
    /// <summary>
    /// The size is ignored in this stub, while Unity's constructor creates a texture of that width
    /// and height.
    /// </summary>
    public Texture2D(int width, int height) { }
}

public sealed class Sprite : Object
{
    /// <summary>
    /// Only the texture's name is used; rect, pivot and pixelsPerUnit are ignored, while Unity's
    /// Sprite.Create builds the sprite from that area of the texture.
    /// </summary>
    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) => new Sprite { name = texture?.name ?? "" };
}

public sealed class Font : Object
{
    public Font() { }
    public Font(string name) { this.name = name; }
}

public sealed class AudioClip : Object
{
    /// <summary>How long the stand-in "plays" it.</summary>
    public float length => 1f;
}

public class Shader : Object { }

public class Material : Object
{
    /// <summary>
    /// The shader is ignored in this stub, while Unity creates the material from it.
    /// </summary>
    public Material(Shader shader) { }
}

/// <summary>Text assets from files under &lt;BaseDirectory&gt;/Resources (any extension); GameObject prefabs from host
/// registrations; a blank named Sprite/AudioClip (the asset types the callers load) where a file exists; null
/// otherwise.</summary>
public class Resources
{
    static readonly Dictionary<string, object> s_Registered = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
    static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();

    /// <summary>Host API: a prefab built on first Load, with everything build creates made an asset.</summary>
    public static void RegisterPrefab(string path, Func<GameObject> build) => s_Registered[path] = build;

    public static Object Load(string path) => Load(path, typeof(Object));
    public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
    public static Object Load(string path, Type systemTypeInstance)
    {
        Type type = systemTypeInstance;
        if (s_Registered.TryGetValue(path, out object reg))
        {
            if (reg is Func<GameObject> build)
                s_Registered[path] = reg = EngineLoop.BuildAsset(build);
            if (reg is Object o && type.IsInstanceOfType(o))
                return o;
        }
        string file = FindFile(path);
        return file == null ? null : Blank(path, type, file);
    }

    static Object Blank(string path, Type type, string file)
    {
        if (!(new[] { typeof(TextAsset), typeof(Sprite), typeof(AudioClip) }.Contains(type)))
            return null;
        var key = (path.ToLowerInvariant(), type);
        if (s_Cache.TryGetValue(key, out Object cached) && cached)
            return cached;
        Object asset = type == typeof(TextAsset) ? new TextAsset { m_Bytes = File.ReadAllBytes(file) } : (Object)Activator.CreateInstance(type);
        asset.name = Path.GetFileName(path);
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
        // Nothing is unloaded, and the operation is already complete when it is returned; in Unity
        // it frees unreferenced assets asynchronously.
        var op = new AsyncOperation();
        op.Complete();
        return op;
    }
}

[Serializable]
public struct Hash128
{
    ulong m_U64_0, m_U64_1;
    public static Hash128 Parse(string hashString)
    {
        string h = (hashString ?? "").Trim().PadLeft(32, '0');
        h = h.Substring(h.Length - 32);
        return new Hash128 { m_U64_0 = Convert.ToUInt64(h.Substring(0, 16), 16), m_U64_1 = Convert.ToUInt64(h.Substring(16), 16) };
    }
    public override string ToString() => m_U64_0.ToString("x16") + m_U64_1.ToString("x16");
}

public sealed class Caching
{
    public static bool ready => true;
    static string Dir => Path.Combine(Application.persistentDataPath, "Cache");
    internal static string PathFor(string url, Hash128 hash) => Path.Combine(Dir, Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(url))).Substring(0, 16) + "_" + hash);
    public static bool IsVersionCached(string url, Hash128 hash) => File.Exists(PathFor(url, hash));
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

    string Key(string name) => m_Assets.Keys.FirstOrDefault(k => k.Equals(name, StringComparison.OrdinalIgnoreCase) || Path.GetFileNameWithoutExtension(k).Equals(name, StringComparison.OrdinalIgnoreCase));

    public Object LoadAsset(string name)
    {
        JsonNode entry = Key(name) is string k ? m_Assets[k] : null;
        string prefab = m_Prefab ?? (string)entry?["prefab"];
        return prefab != null ? Resources.Load(prefab, typeof(GameObject))
            : entry != null ? new TextAsset((string)entry["text"] ?? "") { name = Path.GetFileNameWithoutExtension(Key(name)) } : null;
    }
    /// <summary>
    /// The argument is ignored and the loaded objects stay, while in Unity true also destroys the
    /// objects loaded from the bundle.
    /// </summary>
    public void Unload(bool unloadAllLoadedObjects) => m_Destroyed = true;
}
