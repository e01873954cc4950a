/*
 * Checks GlobalHelper rules without a scene. Level data is saved per world and read back, and
 * random arrays hold distinct values from an inclusive range. The string hash gives the same code
 * for the same text and different codes for neighbouring levels.
 */
using System.Linq;
using Xunit;

public class RuleTests : SceneTest
{
    [Fact]
    public void LevelDataRoundTripsPerWorld()
    {
        // A world never written reads as three zeros.
        Assert.Equal(new[] { 0, 0, 0 }, GlobalHelper.LevelDataRead(1));
        GlobalHelper.LevelDataSet(1, 7, 9, 3, true);
        // Writing world 2 leaves world 1's values unchanged.
        GlobalHelper.LevelDataSet(2, 4, 4, 0, true);
        Assert.Equal(new[] { 7, 9, 3 }, GlobalHelper.LevelDataRead(1));
        Assert.Equal(new[] { 4, 4, 0 }, GlobalHelper.LevelDataRead(2));
    }

    [Fact]
    public void RandomGetArrayDrawsDistinctValuesOfTheRange()
    {
        // Drawing six from 1 to 6 must give each value once, in any order.
        int[] mArray = GlobalHelper.RandomGetArray(1, 6, 6);
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, mArray.OrderBy(i => i));
        Assert.Equal(3, GlobalHelper.RandomGetArray(2, 9, 3).Distinct().Count(i => i >= 2 && i <= 9));
    }

    [Fact]
    public void TheSeedHashIsXxHash32()
    {
        Assert.Equal(0x02CC5D05u, GlobalHelper.RandomXXHashGetCode(""));
        // Level maps come from this code, so the same text must always give the same value.
        Assert.Equal(GlobalHelper.RandomXXHashGetCode("world: 1, level 2"), GlobalHelper.RandomXXHashGetCode("world: 1, level 2"));
        Assert.NotEqual(GlobalHelper.RandomXXHashGetCode("world: 1, level 2"), GlobalHelper.RandomXXHashGetCode("world: 1, level 3"));
    }
}
