// Stand-in for the Unity Ads service (UnityEngine.Advertisements), an ad service that is not
// rebuilt here: every placement is ready, and Show writes the placement to the output and reports
// a finished ad to the callback.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady() => true;
        public static bool IsReady(string placementId) => true;
        public static void Show() => Show("video", null);
        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine("Advertisement shown: " + placementId);
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
