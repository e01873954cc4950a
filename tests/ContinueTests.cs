/*
 * Checks the continue offer after a loss. Past the first five games and with enough coins, one
 * continue costs 20 coins and resumes the same map with its score, and a later loss in that run
 * goes straight to game over. Too few coins or too few games also give game over directly.
 */
using UnityEngine;
using Xunit;

public class ContinueTests : SceneTest
{
    void FailAfterThreeStones()
    {
        StartRun();
        // Three stones give score 3 before a block ends the run.
        for (int i = 0; i < 3; i++) PutOnStick(Items(2)[0]);
        PutOnStick(Items(1)[0]);
        Assert.Equal(-1, main.gameIsRunning);
    }

    [Fact]
    public void CoinsBuyOneContinueOnTheSameMap()
    {
        PlayerPrefs.SetString("StickUnlocked", ",0,1,");
        Load(("PlayTimes", 10), ("Coins", 50));
        // After giving up on the first offer, a fresh run gets its own offer.
        FailAfterThreeStones();
        MainScene.Run("wait 1");
        Assert.Equal(2, main.gameIsPrepared);
        Assert.Contains("| prepare 1 |", MainScene.Run("giveup"));

        FailAfterThreeStones();
        Assert.False(SoundManager.instance.IsMusicOn());
        MainScene.Run("wait 1");
        Assert.StartsWith("state 1 | score 3 |", MainScene.Run("continue"));
        // 50 coins minus the 20 of coinUnit leaves 30.
        Assert.Equal(30, GlobalHelper.GetCoins());
        // 200 stones minus the three taken leaves 197; the map is not redrawn.
        Assert.Equal(197, Items(2).Length);
        Assert.Equal(2, stick.x, 1);
        Assert.True(SoundManager.instance.IsMusicOn());
        Assert.False(stickAnimator.GetBool("Death_b"));

        PutOnStick(Items(1)[1]);
        MainScene.Run("wait 1.5");
        // The second loss in one run shows game over, not another continue.
        Assert.Equal(1, main.gameIsPrepared);
    }

    [Theory]
    [InlineData(10, 10)]
    [InlineData(3, 50)]
    public void NoContinueWithTooFewCoinsOrInTheFirstFiveGames(int mPlayTimes, int mCoins)
    {
        PlayerPrefs.SetString("StickUnlocked", ",0,1,");
        Load(("PlayTimes", mPlayTimes), ("Coins", mCoins));
        FailAfterThreeStones();
        MainScene.Run("wait 1.5");
        Assert.Equal(1, main.gameIsPrepared);
    }
}
