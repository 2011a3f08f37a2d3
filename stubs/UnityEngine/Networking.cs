// Stand-in for the Unity engine (UnityWebRequest over HttpClient, completed through the frame loop), written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking;

public class UnityWebRequestAsyncOperation : AsyncOperation { }

public class DownloadHandler
{
    public byte[] data { get; internal set; }
    public string text => data == null ? null : Encoding.UTF8.GetString(data);
}

public sealed class DownloadHandlerAssetBundle : DownloadHandler
{
    AssetBundle m_Bundle;
    public AssetBundle assetBundle => m_Bundle ??= data == null ? null : AssetBundle.LoadFromMemory(data);
    public static AssetBundle GetContent(UnityWebRequest www) => ((DownloadHandlerAssetBundle)www.downloadHandler).assetBundle;
}

/// <summary>Bundles are cached under persistentDataPath/Cache by url and hash; a cached one is read without HTTP.</summary>
public static class UnityWebRequestAssetBundle
{
    /// <summary>
    /// The crc argument is ignored here. Unity checks the downloaded bundle against it when it is
    /// not 0.
    /// </summary>
    public static UnityWebRequest GetAssetBundle(string uri, Hash128 hash, uint crc = 0) =>
        new UnityWebRequest(uri, "GET", new DownloadHandlerAssetBundle()) { m_CacheFile = Caching.PathFor(uri, hash) };
}

/// <summary>Sent with HttpClient in the background; the result is applied by the frame loop (EngineLoop.Step).</summary>
public class UnityWebRequest : IDisposable
{
    /// <summary>
    /// Unity also has DataProcessingError, which this stub never reports.
    /// </summary>
    public enum Result { InProgress, Success, ConnectionError, ProtocolError }
    static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
    static readonly List<UnityWebRequest> s_Pending = new List<UnityWebRequest>();
    Task<(long code, byte[] body, string error)> m_Task;
    UnityWebRequestAsyncOperation m_Op;
    byte[] m_Body;
    string m_ContentType;
    internal string m_CacheFile;

    public string url { get; }
    public string method { get; }
    public DownloadHandler downloadHandler { get; }
    public Result result { get; private set; }
    public string error { get; private set; }

    internal UnityWebRequest(string url, string method, DownloadHandler downloadHandler)
    {
        this.url = url;
        this.method = method;
        this.downloadHandler = downloadHandler;
    }

    public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandler());
    public static UnityWebRequest Post(string uri, string postData, string contentType) =>
        new UnityWebRequest(uri, "POST", new DownloadHandler()) { m_Body = Encoding.UTF8.GetBytes(postData ?? ""), m_ContentType = contentType };

    public UnityWebRequestAsyncOperation SendWebRequest()
    {
        if (m_Op != null)
            throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");
        m_Op = new UnityWebRequestAsyncOperation();
        m_Task = m_CacheFile != null && File.Exists(m_CacheFile) ? Task.FromResult((200L, File.ReadAllBytes(m_CacheFile), (string)null)) : Send();
        s_Pending.Add(this);
        return m_Op;
    }

    async Task<(long, byte[], string)> Send()
    {
        try
        {
            var msg = new HttpRequestMessage(new HttpMethod(method), url);
            if (m_Body != null)
            {
                msg.Content = new ByteArrayContent(m_Body);
                msg.Content.Headers.TryAddWithoutValidation("Content-Type", m_ContentType);
            }
            using HttpResponseMessage resp = await s_Client.SendAsync(msg);
            byte[] body = await resp.Content.ReadAsByteArrayAsync();
            if (m_CacheFile != null && resp.IsSuccessStatusCode)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(m_CacheFile));
                File.WriteAllBytes(m_CacheFile, body);
            }
            return ((long)resp.StatusCode, body, resp.IsSuccessStatusCode ? null : "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase);
        }
        catch (Exception)
        {
            // Every exception while sending, reading or writing the cache file gives this one
            // message here. Unity's error text names the actual failure.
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
                (long code, byte[] body, r.error) = r.m_Task.Result;
                if (body != null)
                    r.downloadHandler.data = body;
                r.result = code == 0 ? Result.ConnectionError : r.error != null ? Result.ProtocolError : Result.Success;
                r.m_Op.Complete();
            }
    }

    /// <summary>
    /// Does nothing here. Unity's Dispose releases the request's native resources.
    /// </summary>
    public void Dispose() { }
    internal static void Reset() => s_Pending.Clear();
}
