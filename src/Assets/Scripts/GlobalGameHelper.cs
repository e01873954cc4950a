/*
 * Keeps game-wide settings in statics and counts a press delay down once per frame. It stores the
 * highest leaderboard-submitted level in PlayerPrefs. It can also write a plain-text snapshot of
 * the current world's level data, total level, coins and hints into the persistent data folder.
 */
using UnityEngine;
using System.IO;

public class GlobalGameHelper : MonoBehaviour
{
    public static GlobalGameHelper instance;
    public Color[] colors;
    public static int colorId = 0;
    public static int levelPackId = 1;
    public static int maxLevel = 400;
    public static int btnClicked = 0;//frames left before a press can start the run

    /// <summary>
    /// 已提交排行榜的最高关卡
    /// </summary>
    public static int submitLevel
    {
        // GetInt returns 0 for a key that was never set, so nothing submitted reads as level 0.
        get { return PlayerPrefs.GetInt("SubmitLevel"); }
        set
        {
            PlayerPrefs.SetInt("SubmitLevel", value);
            // Saving right away keeps the value even if the app stops before PlayerPrefs would
            // flush.
            PlayerPrefs.Save();
        }
    }

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        // The counter decrements only while positive, so it comes to rest at zero.
        if (btnClicked > 0)
        {
            btnClicked--;
        }
    }

    /// <summary>
    /// 继续游戏需要的硬币
    /// </summary>
    public static int coinUnit()
    {
        return 20;
    }

    /// <summary>
    /// 备份游戏进度
    /// </summary>
    public static void GameDataBackUp(int mType)
    {
        int[] mLevel = GlobalHelper.LevelDataRead(PlayerController.world);
        string mData = string.Format("World {0}\nLevelData {1},{2},{3}\nTotalLevel {4}\nCoins {5}\nHintTotal {6}\n", PlayerController.world, mLevel[0], mLevel[1], mLevel[2], PlayerPrefs.GetInt("TotalLevel"), GlobalHelper.GetCoins(), PlayerPrefs.GetInt("HintTotal"));
        // The name comes from mType, so mType 2 writes GameDataBackUp_2.txt, replacing the last
        // one; LevelTests read that file after a pass.
        File.WriteAllText(Application.persistentDataPath + "/GameDataBackUp_" + mType.ToString() + ".txt", mData);
    }
}
