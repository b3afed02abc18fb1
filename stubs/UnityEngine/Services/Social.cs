// Stand-in for the Unity engine's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): the active platform's local user, written from the game's calls.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    // The default platform, which is its own local user: sign-in succeeds.
    public class LocalPlatform
    {
        /// <summary>
        /// The platform is its own local user, where Unity's localUser is a separate ILocalUser
        /// object.
        /// </summary>
        public LocalPlatform localUser { get { return this; } }
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            if (callback != null) callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (callback != null) callback(authenticated);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (callback != null) callback(authenticated);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static LocalPlatform active;

        static Social()
        {
            Engine.Resetting += () => active = null;
        }

        public static LocalPlatform Active
        {
            get { return active ?? (active = new LocalPlatform()); }
            set { active = value; }
        }

        public static LocalPlatform localUser { get { return Active.localUser; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            Active.ReportScore(score, board, callback);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }
    }
}
