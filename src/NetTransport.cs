using System;
using System.Collections;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Posts a request packet as JSON to GlobalSetting.ServerUrl + "/" + command and hands the parsed
/// answer to the callback from the frame loop. A transport or parse failure gives an answer whose
/// errorCode is ErrorTransport, so IsError() is true.
/// </summary>
public class NetTransport : MonoBehaviour
{
    public const int ErrorTransport = -1;

    static NetTransport runner;

    public static void Post<T>(string command, object packet, Action<T> callback) where T : ResPacketBase, new()
    {
        if (runner == null)
        {
            GameObject obj = new GameObject("NetTransport");
            obj.hideFlags = HideFlags.HideInHierarchy;
            DontDestroyOnLoad(obj);
            runner = obj.AddComponent<NetTransport>();
        }
        string body = JsonWriter.Serialize(packet ?? new object());
        runner.StartCoroutine(runner.Send(GlobalSetting.ServerUrl + "/" + command, body, callback));
    }

    IEnumerator Send<T>(string url, string body, Action<T> callback) where T : ResPacketBase, new()
    {
        T answer = null;
        using (UnityWebRequest www = UnityWebRequest.Post(url, body, "application/json"))
        {
            yield return www.SendWebRequest();
            if (www.result == UnityWebRequest.Result.Success)
            {
                answer = Parse<T>(www.downloadHandler.text);
            }
            if (answer == null)
            {
                Debug.LogWarning("NetTransport: " + url + " failed: " + www.error);
                answer = new T { errorCode = ErrorTransport };
            }
        }
        if (callback != null)
        {
            callback(answer);
        }
    }

    static T Parse<T>(string text) where T : ResPacketBase
    {
        try
        {
            return JsonReader.Deserialize<T>(text);
        }
        catch (Exception)
        {
            return null;
        }
    }
}
