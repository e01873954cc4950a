using UnityEngine;

public class MainController : MonoBehaviour
{
    public static MainController instance;
    public int gameIsRunning = 0;//-1 over 0 idle 1 running 2 started and waiting for the first press
    public int gameIsPrepared = 0;//0 closed 1 game over 2 continue
    public int gamePageId = -1;
    public GameObject[] gamePages;
    public GameObject[] preparePanels;//0 play 1 continue

    void Awake()
    {
        instance = this;
    }

    public void GamePrepareShow(int mPageId)
    {
        gamePages[mPageId].SetActive(true);
        gamePageId = mPageId;
    }

    public void GamePrepareHide(int mPageId)
    {
        gamePages[mPageId].SetActive(false);
    }

    /// <summary>
    /// 打开准备界面 1 游戏结束 2 继续游戏
    /// </summary>
    public void GamePrepare(int mType)
    {
        for (int i = 0; i < preparePanels.Length; i++)
        {
            preparePanels[i].SetActive(i == mType - 1);
        }
        gameIsPrepared = mType;
    }

    public void GamePrepareHide()
    {
        GamePrepare(0);
    }

    /// <summary>
    /// Play 按钮
    /// </summary>
    public void GamePlay()
    {
        if (gameIsRunning < 1)
        {
            GlobalHelper.PlayTimesAdd();
            PlayerController.instance.gameMode = 0;
            PlayerController.instance.GameStart();
        }
    }

    /// <summary>
    /// 选择世界 0 无尽模式 1 以上 关卡
    /// </summary>
    public void GameChooseWorld(int mWorld)
    {
        PlayerPrefs.SetInt("World", mWorld);
        PlayerPrefs.Save();
        PlayerController.instance.GameGetLevelData();
    }

    /// <summary>
    /// 继续游戏: 用硬币, 否则看视频广告
    /// </summary>
    public void GameContinue()
    {
        if (PlayerController.instance.GameContinueCanUseCoin())
        {
            GlobalHelper.AddCoins(-GlobalGameHelper.coinUnit());
            PlayerController.instance.GameRestart();
        }
        else if (GlobalHelper.AdVideoReady())
        {
            GlobalHelper.AdShowVideo(PlayerController.instance.GameRestart);
        }
    }

    /// <summary>
    /// 放弃继续
    /// </summary>
    public void GameGiveUp()
    {
        GamePrepare(1);
    }
}
