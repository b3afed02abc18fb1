// Stand-in for the Facebook SDK (Facebook.Unity): init and link sharing that always succeed; nothing leaves the machine.
using System;

namespace Facebook.Unity
{
    public interface IShareResult
    {
        bool Cancelled { get; }
        string Error { get; }
        string PostId { get; }
    }

    public static class FB
    {
        private class ShareResult : IShareResult
        {
            public bool Cancelled { get { return false; } }
            public string Error { get { return null; } }
            public string PostId { get; set; }
        }

        public static bool IsInitialized { get; private set; }

        static FB()
        {
            UnityEngine.Engine.Resetting += () => IsInitialized = false;
        }

        public static void Init(Action onInitComplete, Action<bool> onHideUnity, string authResponse)
        {
            IsInitialized = true;
            // Called before Init returns; the real SDK calls it later, once initialization has
            // finished.
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void ActivateApp()
        {
        }

        public static void ShareLink(Uri link, string title, string description, Uri image, Action<IShareResult> callback)
        {
            UnityEngine.Debug.Log("Facebook share: " + link + " " + title);
            if (callback != null)
                callback(new ShareResult { PostId = "post" + DateTime.Now.Ticks });
        }
    }
}
