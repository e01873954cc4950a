// Stand-ins for the ad service (Unity Ads) and the leaderboard (UnityEngine.Social), not those services: the ads have no
// video to show and keep whether the banner shows; the leaderboard keeps what is reported.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The leaderboard: keeps what is reported.</summary>
    public static class Social
    {
        public static List<(string board, long score)> reported = new List<(string, long)>();

        public static void ReportScore(long mScore, string mBoard, Action<bool> mCallback)
        {
            reported.Add((mBoard, mScore));
            mCallback(true);
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string mPlacement) { return false; }
        public static void Show(string mPlacement, ShowOptions mOptions) { mOptions.resultCallback(ShowResult.Failed); }

        public static class Banner
        {
            public static bool isShowing { get; private set; }
            public static void Show(string mPlacement) { isShowing = true; }
            public static void Hide() { isShowing = false; }
        }
    }
}
