// Stands in for Unity Ads (UnityEngine.Advertisements), which is absent: not supported, never initialised, no ad ready.
using System;
using System.Collections.Generic;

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
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        // Placements a test made ready, with the result their ad ends with. A null placement is the default one.
        private static readonly Dictionary<string, ShowResult> readyForTests = new Dictionary<string, ShowResult>();

        public static bool isSupported { get { return false; } }

        public static bool isInitialized { get { return false; } }

        public static bool IsReady(string placementId)
        {
            return readyForTests.ContainsKey(placementId ?? "");
        }

        /// <summary>Shows nothing; for a placement made ready by a test, calls back at once with its result.</summary>
        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result;
            if (!readyForTests.TryGetValue(placementId ?? "", out result)) return;
            if (options != null && options.resultCallback != null) options.resultCallback(result);
        }

        /// <summary>Test hook, the only way an ad becomes ready: Show on this placement then ends with result.</summary>
        public static void SetReadyForTests(string placementId, ShowResult result)
        {
            readyForTests[placementId ?? ""] = result;
        }
    }
}
