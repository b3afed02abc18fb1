// Stand-in for the Facebook SDK (Facebook.Unity): init and link sharing that always succeed; nothing leaves the machine.
using System;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IShareResult;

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

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void ActivateApp()
        {
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            UnityEngine.Debug.Log("Facebook share: " + contentURL + " " + contentTitle);
            if (callback != null)
                callback(new ShareResult { PostId = "post" + DateTime.Now.Ticks });
        }
    }
}
