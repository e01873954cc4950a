/*
 * Checks hints in world 1. Using one spends a hint, shows a shield on the stick, disables the
 * button and lets blocks pass for 20 seconds. Once that time is up, blocks end the run again. With
 * no hints the button opens the store, which sells a hint only for enough coins.
 */
using UnityEngine;
using Xunit;

public class HintTests : SceneTest
{
    void PlayLevel(params (string, int)[] mPrefs)
    {
        Load(mPrefs);
        MainScene.Run("world 1");
        StartRun();
    }

    [Fact]
    public void TheHintShieldsTheStickFromBlocksFor20Seconds()
    {
        PlayLevel(("PlayTimes", 10), ("HintTotal", 2));
        Assert.Equal("2", player.hintTotalText.text);
        // Two hints minus one used leaves 1.
        Assert.Contains("| hints 1 |", MainScene.Run("hint"));
        GameObject mShield = player.stickObject.transform.Find("Status").GetChild(0).gameObject;
        Assert.True(mShield.activeSelf);
        Assert.False(player.hintBtn.enabled);
        // Pressing again while the shield is up spends nothing.
        Assert.Contains("| hints 1 |", MainScene.Run("hint"));
        BlockManager mBlock = Items(1)[0];
        PutOnStick(mBlock);
        Assert.Equal(1, main.gameIsRunning);
        // Just after use the button's fill is close to full but not full, as the countdown has
        // begun.
        Assert.InRange(player.hintBtn.image.fillAmount, 0.9f, 0.999f);

        // The block is moved far away so it cannot hit the stick during the wait.
        mBlock.transform.localPosition = new Vector3(100, 0, 100);
        MainScene.Run("wait 20");
        Assert.False(mShield.activeSelf);
        Assert.True(player.hintBtn.enabled);
        PutOnStick(mBlock);
        Assert.Equal(-1, main.gameIsRunning);
    }

    [Fact]
    public void TheStoreSellsAHintForCoinsOnly()
    {
        PlayLevel(("PlayTimes", 10), ("Coins", 5));
        Vector3 mStick = stick;
        Assert.Contains("| pages 2,store |", MainScene.Run("hint"));
        MainScene.Run("buyhint");
        // Without enough coins buying does nothing: the stick stays put and coins stay at 5.
        Assert.Equal(mStick, stick);
        Assert.Equal(5, GlobalHelper.GetCoins());

        PlayerPrefs.SetInt("Coins", 30);
        // With 30 coins one hint costs 10, leaving 20, and it is used at once, so hints read 1.
        Assert.Contains("| hints 1 | pages 2 |", MainScene.Run("buyhint"));
        Assert.Equal(20, GlobalHelper.GetCoins());
        Assert.NotEqual(mStick, stick);
    }
}
