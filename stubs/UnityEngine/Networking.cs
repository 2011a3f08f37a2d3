// Stand-in for the Unity engine (UnityWebRequest over HttpClient, completed through the frame loop), written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking;

public class UnityWebRequestAsyncOperation : AsyncOperation
{
    public UnityWebRequest webRequest { get; internal set; }
}

public class UploadHandler : IDisposable
{
    public byte[] data { get; protected set; }
    public string contentType { get; set; }
    public void Dispose() { }
}

public sealed class UploadHandlerRaw : UploadHandler
{
    public UploadHandlerRaw(byte[] data) { this.data = data; }
}

public class DownloadHandler : IDisposable
{
    public bool isDone => data != null;
    public byte[] data { get; internal set; }
    public string text => data == null ? null : Encoding.UTF8.GetString(data);
    public void Dispose() { }
}

public sealed class DownloadHandlerBuffer : DownloadHandler { }

public sealed class DownloadHandlerAssetBundle : DownloadHandler
{
    AssetBundle m_Bundle;
    public DownloadHandlerAssetBundle(string url, uint crc) { }
    public AssetBundle assetBundle => m_Bundle ??= data == null ? null : AssetBundle.LoadFromMemory(data);
    public static AssetBundle GetContent(UnityWebRequest www) => ((DownloadHandlerAssetBundle)www.downloadHandler).assetBundle;
}

/// <summary>Bundles are cached under persistentDataPath/Cache by url and hash; a cached one is read without HTTP.</summary>
public static class UnityWebRequestAssetBundle
{
    public static UnityWebRequest GetAssetBundle(string uri, uint crc = 0) => new UnityWebRequest(uri, "GET", new DownloadHandlerAssetBundle(uri, crc), null);
    public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) => GetAssetBundle(uri, new Hash128(0, 0, 0, version), crc);
    public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc = 0) =>
        new UnityWebRequest(uri, "GET", new DownloadHandlerAssetBundle(uri, crc), null) { m_CacheFile = Caching.PathFor(uri, hash) };
}

/// <summary>Sent with HttpClient in the background; the result is applied by the frame loop (EngineLoop.Step).</summary>
public class UnityWebRequest : IDisposable
{
    public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
    static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
    static readonly List<UnityWebRequest> s_Pending = new List<UnityWebRequest>();
    readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    Task<(long code, byte[] body, string error)> m_Task;
    UnityWebRequestAsyncOperation m_Op;
    internal string m_CacheFile;

    public string url { get; set; }
    public string method { get; set; } = "GET";
    public UploadHandler uploadHandler { get; set; }
    public DownloadHandler downloadHandler { get; set; }
    public int timeout { get; set; }
    public bool isDone { get; private set; }
    public Result result { get; private set; }
    public string error { get; private set; }
    public long responseCode { get; private set; }
    public bool isNetworkError => result == Result.ConnectionError;
    public bool isHttpError => result == Result.ProtocolError;
    public float downloadProgress => isDone ? 1f : 0f;

    public UnityWebRequest() { }
    public UnityWebRequest(string url) { this.url = url; }
    public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
    public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
    {
        this.url = url;
        this.method = method;
        this.downloadHandler = downloadHandler;
        this.uploadHandler = uploadHandler;
    }

    public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
    /// <summary>As Unity: the string is URL-encoded and sent as application/x-www-form-urlencoded.</summary>
    public static UnityWebRequest Post(string uri, string postData) => Post(uri, WebUtility.UrlEncode(postData ?? ""), "application/x-www-form-urlencoded");
    public static UnityWebRequest Post(string uri, string postData, string contentType) =>
        new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = contentType });

    public void SetRequestHeader(string name, string value) => m_Headers[name] = value;

    public UnityWebRequestAsyncOperation SendWebRequest()
    {
        if (m_Op != null)
            throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");
        m_Op = new UnityWebRequestAsyncOperation { webRequest = this };
        m_Task = m_CacheFile != null && File.Exists(m_CacheFile) ? Task.FromResult((200L, File.ReadAllBytes(m_CacheFile), (string)null)) : Send();
        s_Pending.Add(this);
        return m_Op;
    }

    async Task<(long, byte[], string)> Send()
    {
        try
        {
            var msg = new HttpRequestMessage(new HttpMethod(method), url);
            if (uploadHandler?.data != null)
            {
                msg.Content = new ByteArrayContent(uploadHandler.data);
                m_Headers.TryAdd("Content-Type", uploadHandler.contentType);
            }
            foreach (var h in m_Headers)
                if (h.Value != null && !msg.Headers.TryAddWithoutValidation(h.Key, h.Value))
                    msg.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
            using var cts = new CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : Timeout.InfiniteTimeSpan);
            using HttpResponseMessage resp = await s_Client.SendAsync(msg, cts.Token);
            byte[] body = await resp.Content.ReadAsByteArrayAsync();
            if (m_CacheFile != null && resp.IsSuccessStatusCode)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(m_CacheFile));
                File.WriteAllBytes(m_CacheFile, body);
            }
            return ((long)resp.StatusCode, body, resp.IsSuccessStatusCode ? null : "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase);
        }
        catch (OperationCanceledException)
        {
            return (0, null, "Request timeout");
        }
        catch (Exception)
        {
            return (0, null, "Cannot connect to destination host");
        }
    }

    internal static Task[] PendingTasks() => s_Pending.Select(r => (Task)r.m_Task).ToArray();

    internal static void PollAll()
    {
        foreach (UnityWebRequest r in s_Pending.ToArray())
            if (r.m_Task.IsCompleted)
            {
                s_Pending.Remove(r);
                (r.responseCode, byte[] body, r.error) = r.m_Task.Result;
                if (body != null && r.downloadHandler != null)
                    r.downloadHandler.data = body;
                r.result = r.responseCode == 0 ? Result.ConnectionError : r.error != null ? Result.ProtocolError : Result.Success;
                r.isDone = true;
                r.m_Op.Complete();
            }
    }

    public void Abort() { }
    public void Dispose() { }
    internal static void Reset() => s_Pending.Clear();
}
