/*
 * SceneTest gives each test a fresh temp data folder and a reset play counter. It writes saved
 * prefs before building the scene and offers helpers to start a run, list items by type and drop
 * an item onto the stick. EndlessGameTests drive endless mode through text commands. They check
 * the drawn map, the first press, turning round a pivot, stones, blocks, leaving the ground, help
 * and stick choice.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test loads MainScene on a fresh data folder, as the example does.</summary>
public abstract class SceneTest
{
    protected PlayerController player { get { return PlayerController.instance; } }
    protected MainController main { get { return MainController.instance; } }
    protected Vector3 stick { get { return player.stickObject.transform.localPosition; } }

    protected SceneTest()
    {
        // Each test gets its own folder, so backups and saved data do not carry over between
        // tests.
        Application.persistentDataPath = Directory.CreateTempSubdirectory("stick").FullName;
        // The in-session play count is reset here because it is static and would otherwise survive
        // between tests.
        GlobalHelper.playTimesNow = 0;
    }

    /// <summary>Saved data first, then the scene.</summary>
    protected void Load(params (string key, int value)[] mPrefs)
    {
        // Prefs are set and saved before Build, so the scene reads them as it loads.
        foreach ((string mKey, int mValue) in mPrefs) PlayerPrefs.SetInt(mKey, mValue);
        PlayerPrefs.Save();
        MainScene.Build(Application.persistentDataPath);
    }

    /// <summary>Play, then the first press once Play's own press has passed; returns the line after Play.</summary>
    protected string StartRun()
    {
        string mShown = MainScene.Run("play");
        // Waiting lets GlobalGameHelper.btnClicked run down after Play's own press, so the next
        // tap starts the run.
        MainScene.Run("wait 0.2");
        MainScene.Run("tap");
        return mShown;
    }

    protected BlockManager[] Items(int mType)
    {
        return MainScene.Items(mType);
    }

    protected void PutOnStick(BlockManager mItem)
    {
        // Putting the item exactly on the stick gives BlockManager a zero offset, and the wait
        // lets its Update run.
        mItem.transform.localPosition = stick;
        MainScene.Run("wait 0.1");
    }

    /// <summary>
    /// The animator sits on the first child of the stick's Body; its name tells which stick model
    /// was made.
    /// </summary>
    protected Animator stickAnimator { get { return player.stickObject.transform.Find("Body").GetChild(0).GetComponent<Animator>(); } }
}

public class EndlessGameTests : SceneTest
{
    [Fact]
    public void PlayDrawsTheSeededMapAndTheFirstPressStartsTheRun()
    {
        Load(("PlayTimes", 10));
        // State 2 means the map is drawn and the game waits for the first press.
        Assert.StartsWith("state 2 ", MainScene.Run("play"));
        MainScene.Run("wait 0.1");
        // Endless mode has four planets; LevelTests see five in world 1.
        Assert.Equal(4, player.planetParent.transform.childCount);
        Assert.Equal(300, Items(1).Length);
        Assert.Equal(200, Items(2).Length);
        // The stick starts 2 units from the origin in the x-z plane.
        Assert.Equal(2, Math.Sqrt(stick.x * stick.x + stick.z * stick.z), 2);
        Assert.False(SoundManager.instance.IsMusicOn());

        MainScene.Run("tap");
        Assert.Equal(1, main.gameIsRunning);
        Assert.Equal(SoundManager.instance.gameMusic, SoundManager.instance.musicSource.clip);
        Assert.True(SoundManager.instance.IsMusicOn());
        // Blocks with itemActionDirection above -1 are the moving ones, which move only once the
        // run is going.
        BlockManager[] mMoving = Items(1).Where(b => b.itemActionDirection > -1).ToArray();
        Assert.NotEmpty(mMoving);
        Vector3 mBefore = mMoving[0].transform.localPosition;
        MainScene.Run("wait 0.5");
        Assert.NotEqual(mBefore, mMoving[0].transform.localPosition);
    }

    [Fact]
    public void TapTurnsTheStickRoundTheMirroredPivotOnlyInAGame()
    {
        Load(("PlayTimes", 10));
        // Outside a game a tap changes nothing: state 0, an empty score and no stick.
        Assert.StartsWith("state 0 | score  |", MainScene.Run("tap"));
        Assert.Null(player.stickObject);

        MainScene.Run("play");
        MainScene.Run("wait 0.5");
        // The pivot is the stick's position doubled, the point 2 further out on the same ray from
        // the origin.
        Vector3 mPivot = stick * 2;
        MainScene.Run("tap");
        Assert.Equal(SoundManager.instance.tapAudio, SoundManager.instance.soundSource.clip);
        MainScene.Run("wait 0.5");
        Vector3 mFromPivot = stick - mPivot;
        // After the turn the stick is still 2 units from that pivot, so it swung round it.
        Assert.Equal(2, Math.Sqrt(mFromPivot.x * mFromPivot.x + mFromPivot.z * mFromPivot.z), 2);
    }

    [Fact]
    public void AStoneScoresAndGoesWithItsEffect()
    {
        Load(("PlayTimes", 10));
        StartRun();
        BlockManager mStone = Items(2)[0];
        PutOnStick(mStone);
        Assert.False(mStone);
        Assert.Equal("1", player.scoreTxt.text);
        // Ground children minus one, the blocks and the stones leaves one object, the stone's
        // effect.
        Assert.Equal(1, player.groundParent.transform.childCount - 1 - Items(1).Length - Items(2).Length);
    }

    [Fact]
    public void ABlockEndsTheGameAndPlayStartsAFreshOne()
    {
        Load(("PlayTimes", 10));
        StartRun();
        PutOnStick(Items(1)[0]);
        Assert.Equal(-1, main.gameIsRunning);
        Assert.True(stickAnimator.GetBool("Death_b"));
        Assert.Equal(SoundManager.instance.gameOver, SoundManager.instance.soundSource.clip);
        // The game-over panel opens between 1.3 and 1.5 seconds after the hit.
        MainScene.Run("wait 1.3");
        Assert.Equal(0, main.gameIsPrepared);
        MainScene.Run("wait 0.2");
        Assert.Equal(1, main.gameIsPrepared);

        // Play after a loss redraws a full map with score 0 and clears the death pose.
        Assert.StartsWith("state 2 | score 0 |", MainScene.Run("play"));
        MainScene.Run("wait 0.1");
        Assert.Equal(300, Items(1).Length);
        Assert.False(stickAnimator.GetBool("Death_b"));
    }

    [Fact]
    public void LeavingTheGroundEndsTheGame()
    {
        Load(("PlayTimes", 10));
        MainScene.Run("play");
        MainScene.Run("wait 0.1");
        // With all blocks removed, only leaving the ground can end the run.
        foreach (BlockManager mBlock in Items(1)) UnityEngine.Object.Destroy(mBlock.gameObject);
        MainScene.Run("tap");
        // Taps keep turning the stick until it leaves; 30 tries bound the loop if it never does.
        for (int i = 0; i < 30 && main.gameIsRunning == 1; i++)
        {
            MainScene.Run("wait 1.57");
            MainScene.Run("tap");
        }
        Assert.Equal(-1, main.gameIsRunning);
        Assert.True(stickAnimator.GetBool("Death_b"));
    }

    [Fact]
    public void HelpShowsInTheFirstFiveGames()
    {
        Load(("PlayTimes", 4));
        // Page 7 is shown with page 2 while fewer than five games are played; at five it is not.
        Assert.Contains("pages 2,7 ", MainScene.Run("play"));
        MainScene.Run("wait 0.3");
        float mPivotX = stick.x * 2;
        Assert.Contains("pages 2 ", MainScene.Run("tap"));
        GameObject mMark = player.groundParent.transform.Find("HelpMark(Clone)").gameObject;
        // The help mark is placed at the pivot's x, the doubled stick position.
        Assert.Equal(mPivotX, mMark.transform.localPosition.x, 3);
        MainScene.Run("wait 0.5");
        MainScene.Run("tap");
        MainScene.Run("wait 1");
        Assert.True(mMark.GetComponent<SpriteRenderer>().color.a < 0.9f);
        MainScene.Run("wait 3");
        // The mark fades over time and is then destroyed.
        Assert.False(mMark);

        Load(("PlayTimes", 5));
        Assert.Contains("pages 2 ", MainScene.Run("play"));
    }

    [Fact]
    public void TheStickIsTheSavedOneOrRandomAmongTheUnlocked()
    {
        // A saved StickId picks that stick; -1 picks at random from the ids in StickUnlocked.
        Load(("StickId", 3), ("PlayTimes", 10));
        MainScene.Run("play");
        Assert.Equal("Stick_3(Clone)", stickAnimator.name);

        PlayerPrefs.SetString("StickUnlocked", ",0,2,5,");
        Load(("StickId", -1));
        for (int i = 0; i < 4; i++)
        {
            MainScene.Run("play");
            Assert.Contains(stickAnimator.name, new[] { "Stick_0(Clone)", "Stick_2(Clone)", "Stick_5(Clone)" });
            player.StartCoroutine(player.GameOver());
            // Each round is ended and waited out so the next Play starts a new run.
            MainScene.Run("wait 1.6");
        }
    }
}
