// Stand-in for Unity Analytics (UnityEngine.Analytics) and Unity's crash reporting (UnityEngine.CrashLog): events go to analytics.log, written from the game's calls.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            string line = customEventName;
            if (eventData != null)
            {
                line += " " + string.Join(" ", eventData.Select(p => p.Key + "=" + p.Value));
            }
            File.AppendAllText(Path.Combine(Application.persistentDataPath, "analytics.log"), line + "\n");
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
