// Stand-in for the Unity Ads service (UnityEngine.Advertisements): every ad is ready once initialized and shows to the end, written from the game's calls.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static Advertisement()
        {
            Engine.Resetting += () => isInitialized = false;
        }

        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId)
        {
            isInitialized = true;
        }

        public static bool IsReady()
        {
            return isInitialized;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            if (showOptions != null && showOptions.resultCallback != null)
            {
                showOptions.resultCallback(isInitialized ? ShowResult.Finished : ShowResult.Failed);
            }
        }
    }
}
