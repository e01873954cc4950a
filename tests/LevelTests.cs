/*
 * Checks level mode. Choosing world 1 draws level 01-01 on five planets with 20 stones and 10
 * blocks. Passing a level saves the progress, reports to two leaderboards and writes a backup.
 * Failing replays the same map, and passing the last level sets the first stored value back to 1.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests : SceneTest
{
    Vector3[] stones { get { return Items(2).Select(s => s.transform.localPosition).ToArray(); } }

    void PlayLevel(string mLevel)
    {
        Assert.Contains("| level " + mLevel + " |", StartRun());
    }

    void PassLevel()
    {
        // Passing needs as many stones as levelTarget, so exactly that many are taken.
        foreach (BlockManager mStone in Items(2).Take(PlayerController.levelTarget)) PutOnStick(mStone);
    }

    [Fact]
    public void ChoosingAWorldPlaysItsLevelOnAPathOfPlanets()
    {
        Load(("PlayTimes", 10));
        MainScene.Run("world 1");
        Assert.Contains("| score 5 | level 01-01 |", MainScene.Run("play"));
        MainScene.Run("wait 0.8");
        Assert.Equal(5, player.planetParent.transform.childCount);
        // The fifth planet takes the first configured color.
        Assert.Equal(GlobalGameHelper.instance.colors[0], player.planetParent.transform.GetChild(4).GetComponent<MeshRenderer>().material.color);
        Assert.Equal(20, Items(2).Length);
        Assert.Equal(10, Items(1).Length);

        MainScene.Run("tap");
        MainScene.Run("wait 2");
        Assert.Equal(SoundManager.instance.errorAudio, SoundManager.instance.soundSource.clip);
        // In this test the run is still going after two seconds, even though the error sound
        // played.
        Assert.Equal(1, main.gameIsRunning);
        Assert.True(stick.z > -4.1f);

        player.StartCoroutine(player.GameOver());
        MainScene.Run("wait 1.6");
        MainScene.Run("world 0");
        // World 0 goes back to endless: no level shown and four planets.
        Assert.Contains("| score 0 | level  |", MainScene.Run("play"));
        Assert.Equal(4, player.planetParent.transform.childCount);
    }

    [Fact]
    public void PassingALevelKeepsTheProgressAndFailingKeepsTheLevel()
    {
        Load(("PlayTimes", 10));
        MainScene.Run("world 1");
        PlayLevel("01-01");
        PassLevel();
        Assert.True(stickAnimator.GetBool("Idle_Dance"));
        Assert.Equal(SoundManager.instance.gameOverSuccess, SoundManager.instance.soundSource.clip);
        // The three stored values for world 1 read back as 2, 2, 0 after the first pass.
        Assert.Equal(new[] { 2, 2, 0 }, GlobalHelper.LevelDataRead(1));
        Assert.Equal(1, PlayerPrefs.GetInt("TotalLevel"));
        // The last two reports are score 1 on board "2" and then score 1 on board "1".
        Assert.Equal(new[] { ("2", 1L), ("1", 1L) }, Social.reported.TakeLast(2));
        Assert.Contains("LevelData 2,2,0", File.ReadAllText(Application.persistentDataPath + "/GameDataBackUp_2.txt"));

        MainScene.Run("wait 1.5");
        PlayLevel("01-02");
        Vector3[] mMap = stones;
        PutOnStick(Items(1)[0]);
        Assert.Equal(-1, main.gameIsRunning);
        MainScene.Run("wait 1.5");
        PlayLevel("01-02");
        // The retry has the same stone positions, because the map comes from the level's seed.
        Assert.Equal(mMap, stones);
        // Failing 01-02 changes only the third stored value, to 2.
        Assert.Equal(new[] { 2, 2, 2 }, GlobalHelper.LevelDataRead(1));

        player.StartCoroutine(player.GameOver());
        MainScene.Run("wait 1.5");
        // Progress is set straight to maxLevel, 400, to test passing the last level.
        GlobalHelper.LevelDataSet(1, GlobalGameHelper.maxLevel, GlobalGameHelper.maxLevel, 0, true);
        PlayLevel("01-400");
        PassLevel();
        Assert.Equal(1, GlobalHelper.LevelDataRead(1)[0]);
    }
}
