// Stands in for the Facebook SDK (Facebook.Unity), which is absent: never initialised; shares come back cancelled.
using System;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result);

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
            public bool Cancelled { get { return true; } }
            public string Error { get { return "Facebook is not available"; } }
            public string PostId { get { return null; } }
        }

        /// <summary>
        /// Stays false even after Init, unlike the SDK.
        /// </summary>
        public static bool IsInitialized { get { return false; } }

        /// <summary>Calls back at once without initialising.</summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            if (onInitComplete != null) onInitComplete();
        }

        /// <summary>
        /// Sends no app activation event, unlike the SDK.
        /// </summary>
        public static void ActivateApp()
        {
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            // Opens no share dialog, unlike the SDK.
            if (callback != null) callback(new ShareResult());
        }
    }
}
