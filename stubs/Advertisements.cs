// Stand-in for Unity Ads, an ad service that these machines lack (see README): supported, ready
// once initialised, plays no video, and reports Finished unless a test's own call sets result.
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
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool initialized;
        /// <summary>What the next ad reports; only a test sets another.</summary>
        public static ShowResult result = ShowResult.Finished;
        public static int timesShown;

        public static bool isSupported => true;

        public static void Initialize(string gameId, bool testMode)
        {
            initialized = true;
        }

        public static bool IsReady() => initialized;
        public static bool IsReady(string placementId) => initialized;

        public static void Show()
        {
            timesShown++;
        }

        public static void Show(string placementId, ShowOptions options)
        {
            timesShown++;
            options.resultCallback?.Invoke(result);
        }
    }
}
