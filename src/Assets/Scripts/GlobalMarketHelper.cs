/*
 * Reports mScore to the leaderboard named by the board number as text. Only a successful report to
 * board 1 updates GlobalGameHelper.submitLevel.
 */
using UnityEngine;

public static class GlobalMarketHelper
{
    /// <summary>
    /// 提交排行榜 1 到达的关卡 2 通过的关卡总数
    /// </summary>
    public static void SubmitScore(int mBoard, int mScore)
    {
        Social.ReportScore(mScore, mBoard.ToString(), mIsSuccess =>
        {
            if (mIsSuccess && mBoard == 1)
            {
                GlobalGameHelper.submitLevel = mScore;
            }
        });
    }
}
