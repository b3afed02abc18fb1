// Stand-in for Unity Analytics (UnityEngine.Analytics) and Unity's crash reporting (UnityEngine.CrashLog): events go to analytics.log, written from the game's calls.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        private static readonly object gate = new object();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string line = customEventName;
            if (eventData != null)
            {
                line += " " + string.Join(" ", eventData.Select(p => p.Key + "=" + p.Value));
            }
            lock (gate)
            {
                File.AppendAllText(Path.Combine(Application.persistentDataPath, "analytics.log"), line + "\n");
            }
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        public static void Init(string projectId, string version = "", string userMetadata = "")
        {
        }
    }
}
