/*
 * ConfigData starts with built-in defaults and, on first use, overwrites them from the
 * "GameSetting" text resource when that exists. ServerUrl is built once from the configured host
 * and port unless a value has been set.
 */
using UnityEngine;

public static class GlobalSetting
{
    [System.Serializable]
    public class Config
    {
        public string AppVersion = "1.0.0";
        public string StoreVersion = "1.0.0";
        public string ServerHost = "127.0.0.1";
        public int ServerPort = 18650;
    }

    public const int FPS = 60;
    public const int LOW_FPS = 30;

    static Config configData;
    static string serverUrl;

    public static Config ConfigData
    {
        get
        {
            // Loaded once; a missing resource keeps every default, and fields absent from the JSON
            // keep theirs.
            if (configData == null)
            {
                configData = new Config();
                string text = Utils.GetResourcesStringFile("GameSetting");
                if (text != null)
                    JsonUtility.FromJsonOverwrite(text, configData);
            }
            return configData;
        }
    }

    public static string ServerUrl
    {
        get
        {
            if (serverUrl == null)
                serverUrl = "http://" + ConfigData.ServerHost + ":" + ConfigData.ServerPort;
            return serverUrl;
        }
        set { serverUrl = value; }
    }

    public static SystemLanguage GetSystemLanguage()
    {
        return Application.systemLanguage;
    }
}
