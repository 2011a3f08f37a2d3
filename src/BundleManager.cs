/*
 * LoadManifest reads the manifest, a JSON map from bundle name to hash and direct dependencies,
 * from the server's bundles folder and sets isReady on success. LoadBundle needs Manifest to be
 * set. It downloads the bundle's whole dependency tree and then the bundle itself, one after
 * another, through Download. Download skips bundles already held, asks Unity's cache for the
 * manifest's hash version, and either keeps the bundle in loadedBundles or unloads it at once.
 * GetAssetFromBundle and UnloadAssetBundle work only on bundles in loadedBundles.
 */
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Episode asset bundles from the server: the manifest (hash and dependencies per bundle), download
/// into the cache, load, and unload.
/// </summary>
public class BundleManager : MonoSingleton<BundleManager>
{
    /// <summary>
    /// Filled by JsonFx from the server manifest text.
    /// </summary>
    public class BundleManifest
    {
        public class Entry
        {
            public string hash;
            /// <summary>
            /// Defaults to an empty array, so an entry without dependencies contributes nothing.
            /// </summary>
            public string[] dependencies = new string[0];
        }

        public Dictionary<string, Entry> bundles = new Dictionary<string, Entry>();

        public Hash128 GetAssetBundleHash(string bundleName)
        {
            Entry entry;
            // A name missing from the manifest gives default(Hash128).
            return bundles.TryGetValue(bundleName, out entry) ? Hash128.Parse(entry.hash) : default(Hash128);
        }

        public string[] GetAllDependencies(string bundleName)
        {
            List<string> all = new List<string>();
            AddDependencies(bundleName, all);
            return all.ToArray();
        }

        /// <summary>
        /// The walk is depth first, and each dependency is added before its own dependencies. If A
        /// needs B and B needs C, the result is [B, C]. The Contains check stops cycles, though a
        /// cycle can put the starting bundle into its own list.
        /// </summary>
        void AddDependencies(string bundleName, List<string> all)
        {
            Entry entry;
            if (!bundles.TryGetValue(bundleName, out entry))
                return;
            foreach (string dependency in entry.dependencies)
            {
                if (!all.Contains(dependency))
                {
                    all.Add(dependency);
                    AddDependencies(dependency, all);
                }
            }
        }
    }

    /// <summary>
    /// Lower-case alias for the singleton Instance.
    /// </summary>
    public static BundleManager instance
    {
        get { return Instance; }
    }

    public bool isReady;
    public BundleManifest Manifest;
    readonly Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>();

    public string GetBundleUrl()
    {
        // GlobalSetting.ServerUrl with "/bundles/" appended; bundle names and "manifest" follow
        // it.
        return GlobalSetting.ServerUrl + "/bundles/";
    }

    public IEnumerator LoadManifest()
    {
        using (UnityWebRequest request = UnityWebRequest.Get(GetBundleUrl() + "manifest"))
        {
            yield return request.SendWebRequest();
            // On failure, isReady stays false and Manifest is left unchanged.
            if (request.result == UnityWebRequest.Result.Success)
            {
                Manifest = JsonReader.Deserialize<BundleManifest>(request.downloadHandler.text);
                isReady = true;
            }
        }
    }

    public IEnumerator LoadBundle(string bundleName)
    {
        // Dependencies load one at a time, and a failed one is skipped without stopping the rest.
        foreach (string dependency in Manifest.GetAllDependencies(bundleName))
        {
            yield return StartCoroutine(Download(dependency, true));
        }
        yield return StartCoroutine(Download(bundleName, true));
    }

    IEnumerator Download(string bundleName, bool load)
    {
        // A bundle that is already loaded is neither downloaded nor loaded again.
        if (IsBundleLoaded(bundleName))
            yield break;

        // The manifest hash selects the cached version, and a CRC of 0 means Unity does no CRC
        // check.
        using (UnityWebRequest request = UnityWebRequestAssetBundle.GetAssetBundle(GetBundleUrl() + bundleName, Manifest.GetAssetBundleHash(bundleName), 0))
        {
            yield return request.SendWebRequest();
            if (request.result != UnityWebRequest.Result.Success)
                yield break;

            AssetBundle bundle = DownloadHandlerAssetBundle.GetContent(request);
            if (bundle == null)
                yield break;
            // When only caching, Unload(true) also frees every object loaded from the bundle, so
            // only the cached copy remains.
            if (load)
                loadedBundles[bundleName] = bundle;
            else
                bundle.Unload(true);
        }
    }

    /// <summary>
    /// Downloads the bundle into the cache in the background without keeping it loaded.
    /// </summary>
    public void OnlyDownloadBundle(string bundleName)
    {
        StartCoroutine(OnlyDownload(bundleName));
    }

    IEnumerator OnlyDownload(string bundleName)
    {
        // The manifest is fetched once if needed, and if it still fails the download is dropped
        // with no error.
        if (!isReady)
            yield return StartCoroutine(LoadManifest());
        if (isReady)
            yield return StartCoroutine(Download(bundleName, false));
    }

    public bool IsBundleLoaded(string bundleName)
    {
        return loadedBundles.ContainsKey(bundleName);
    }

    public Object GetAssetFromBundle(string bundleName, string assetName)
    {
        AssetBundle bundle;
        // LoadAsset is synchronous; an unloaded bundle gives null.
        return loadedBundles.TryGetValue(bundleName, out bundle) ? bundle.LoadAsset(assetName) : null;
    }

    public void UnloadAssetBundle(string bundleName)
    {
        AssetBundle bundle;
        if (loadedBundles.TryGetValue(bundleName, out bundle))
        {
            // Unload(false) keeps assets already taken from the bundle, and removing the entry
            // lets a later LoadBundle load it again.
            bundle.Unload(false);
            loadedBundles.Remove(bundleName);
        }
    }
}
