// Stand-in for the Facebook SDK's sign-in and Graph API, written for this project from its callers: a login
// always succeeds as one user (id and name from the "FacebookUserId"/"FacebookUserName" settings of
// Resources/GameSetting.json, else an id generated once and kept in PlayerPrefs), grants every permission asked,
// keeps the access token (id and permissions) in PlayerPrefs as the SDK keeps its token, so a fresh data folder
// starts signed out; "/me" answers the id and name, and any other query or URL (a picture) answers a blank texture.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET
    }

    public class AccessToken
    {
        const string KeptKey = "FacebookStandInAccessToken";

        public static AccessToken CurrentAccessToken
        {
            get
            {
                string[] kept = PlayerPrefs.GetString(KeptKey, "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (kept.Length == 0)
                {
                    return null;
                }
                AccessToken token = new AccessToken { UserId = kept[0] };
                token.Permissions.AddRange(kept.Skip(1));
                return token;
            }
            internal set
            {
                PlayerPrefs.SetString(KeptKey, value.UserId + " " + string.Join(" ", value.Permissions));
            }
        }

        public string UserId { get; internal set; }

        public List<string> Permissions { get; } = new List<string>();
    }

    public class LoginResult
    {
        public AccessToken AccessToken;
        public string Error;
        public bool Cancelled;
    }

    public class GraphResult
    {
        public Dictionary<string, object> ResultDictionary = new Dictionary<string, object>();
        public Texture2D Texture;
    }

    public static class FB
    {
        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<LoginResult> callback)
        {
            AccessToken token = AccessToken.CurrentAccessToken ?? new AccessToken { UserId = Setting("FacebookUserId") ?? KeptUserId() };
            foreach (string permission in permissions)
            {
                if (!token.Permissions.Contains(permission))
                {
                    token.Permissions.Add(permission);
                }
            }
            AccessToken.CurrentAccessToken = token;
            callback(new LoginResult { AccessToken = token });
        }

        public static void API(string query, HttpMethod method, Action<GraphResult> callback)
        {
            if (!query.StartsWith("/me"))
            {
                callback(new GraphResult { Texture = new Texture2D(1, 1) { name = query } });
            }
            else if (!IsLoggedIn)
            {
                callback(new GraphResult());
            }
            else
            {
                string id = AccessToken.CurrentAccessToken.UserId;
                GraphResult me = new GraphResult();
                me.ResultDictionary["id"] = id;
                me.ResultDictionary["name"] = Setting("FacebookUserName") ?? "User " + id;
                callback(me);
            }
        }

        private static string KeptUserId()
        {
            string id = PlayerPrefs.GetString("FacebookStandInUserId", "");
            if (id == "")
            {
                id = "10000" + UnityEngine.Random.Range(10000000, 99999999) + UnityEngine.Random.Range(10, 99);
                PlayerPrefs.SetString("FacebookStandInUserId", id);
            }
            return id;
        }

        private static string Setting(string key)
        {
            TextAsset setting = Resources.Load<TextAsset>("GameSetting");
            return setting == null ? null : (string)JObject.Parse(setting.text)[key];
        }
    }
}
