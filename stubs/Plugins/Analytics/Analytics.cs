// Stand-in for the analytics SDKs, written for this project from its callers: each event goes to Debug.Log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AnalyticsSdk
{
    public static class Analytics
    {
        public static void LogEvent(string name, IDictionary<string, object> parameters)
        {
            string line = "[analytics] " + name;
            if (parameters != null && parameters.Count > 0)
            {
                line += " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
            }
            Debug.Log(line);
        }
    }
}
