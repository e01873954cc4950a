/*
 * Keeps saved progress in PlayerPrefs and wraps random and ad helpers. Each world's level data is
 * one comma-separated string under LevelData_ plus the world number, written to disk only when
 * LevelDataSet is asked to. Coin and play-count changes are saved at once. AdShowVideo runs its
 * reward only when the video finishes.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System;
using System.Collections.Generic;
using System.IO.Hashing;
using System.Text;

public static class GlobalHelper
{
    /// <summary>
    /// Mirrors the saved PlayTimes and is refreshed by GetPlayTimes. playTimesNow counts only games
    /// started since launch and is never saved.
    /// </summary>
    public static int playTimes = 0;
    public static int playTimesNow = 0;

    /// <summary>
    /// 读取世界的关卡数据 {level, levelMax, levelMaxPlayTimes}
    /// </summary>
    public static int[] LevelDataRead(int mWorld)
    {
        // A world with nothing saved reads as 0,0,0, giving {0, 0, 0}. Saved text 3,5,2 gives
        // level 3, levelMax 5 and play times 2.
        return Array.ConvertAll(PlayerPrefs.GetString("LevelData_" + mWorld.ToString(), "0,0,0").Split(','), int.Parse);
    }

    public static void LevelDataSet(int mWorld, int mLevel, int mLevelMax, int mPlayTimes, bool mIsSave)
    {
        PlayerPrefs.SetString("LevelData_" + mWorld.ToString(), string.Format("{0},{1},{2}", mLevel, mLevelMax, mPlayTimes));
        if (mIsSave)
        {
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// [mMin, mMax] 中 mTotal 个不同的随机数
    /// </summary>
    public static int[] RandomGetArray(int mMin, int mMax, int mTotal)
    {
        List<int> mList = new List<int>();
        for (int i = mMin; i <= mMax; i++)
        {
            mList.Add(i);
        }
        int[] mArray = new int[mTotal];
        for (int i = 0; i < mTotal; i++)
        {
            // Each pick removes its value from the pool, so values never repeat: (1, 5, 3) might
            // give {4, 1, 5}. An mTotal above mMax - mMin + 1 runs out of values and throws.
            int mIndex = UnityEngine.Random.Range(0, mList.Count);
            mArray[i] = mList[mIndex];
            mList.RemoveAt(mIndex);
        }
        return mArray;
    }

    /// <summary>
    /// xxHash32: 同一个种子总是得到同一个地图
    /// </summary>
    public static uint RandomXXHashGetCode(string mText)
    {
        // Hashes the UTF-8 bytes with seed 0, so equal texts give the same number on every run.
        return XxHash32.HashToUInt32(Encoding.UTF8.GetBytes(mText));
    }

    public static int GetCoins()
    {
        return PlayerPrefs.GetInt("Coins");
    }

    public static void AddCoins(int mAddTotal)
    {
        PlayerPrefs.SetInt("Coins", GetCoins() + mAddTotal);
        PlayerPrefs.Save();
    }

    public static int GetPlayTimes()
    {
        playTimes = PlayerPrefs.GetInt("PlayTimes");
        return playTimes;
    }

    /// <summary>
    /// 开始一局游戏
    /// </summary>
    public static void PlayTimesAdd()
    {
        playTimes = GetPlayTimes() + 1;
        playTimesNow++;
        PlayerPrefs.SetInt("PlayTimes", playTimes);
        PlayerPrefs.Save();
    }

    public static int AdIsDisable()
    {
        return PlayerPrefs.GetInt("AdDisable");
    }

    public static void AdShowBanner()
    {
        Advertisement.Banner.Show("banner");
    }

    public static void AdHideBanner()
    {
        Advertisement.Banner.Hide();
    }

    public static bool AdVideoReady()
    {
        return Advertisement.IsReady("rewardedVideo");
    }

    /// <summary>
    /// 播放奖励视频, 看完后给奖励
    /// </summary>
    public static void AdShowVideo(Action mReward)
    {
        Advertisement.Show("rewardedVideo", new ShowOptions { resultCallback = mResult =>
        {
            if (mResult == ShowResult.Finished)
            {
                mReward();
            }
        } });
    }
}
