/*
 * Acts as the other player over a loopback socket. In the first test it listens, has the game
 * connect, then sends seed, stone and over lines and checks their effects. In the second test the
 * game listens, and the test connects and reads the seed, stone and over lines the game sends.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

/// <summary>The test's own socket is the other player.</summary>
public class P2PTests : SceneTest
{
    [Fact]
    public void APeersSeedStoneAndOutPlayTheMatch()
    {
        Load(("PlayTimes", 10));
        // Port 0 lets the system choose a free port, which is then given to the game.
        TcpListener mListener = new TcpListener(IPAddress.Loopback, 0);
        mListener.Start();
        PlayerP2PNet.instance.p2pAddress = IPAddress.Loopback.ToString();
        PlayerP2PNet.instance.p2pPort = ((IPEndPoint)mListener.LocalEndpoint).Port;
        MainScene.Run("p2p");
        using TcpClient mPeer = mListener.AcceptTcpClient();
        mListener.Stop();
        StreamWriter mWriter = new StreamWriter(mPeer.GetStream()) { AutoFlush = true };

        mWriter.Write("seed 4.2\n");
        // The seed line starts the match: page 11 shows and 200 stones are drawn.
        Assert.Contains("| pages 2,11 | prepare 0 | stones 200 |", MainScene.Run("wait 0.1"));
        Assert.Equal("4.2", player.levelSeeds);
        Assert.Equal(300, Items(1).Length);
        Assert.Equal(1, PlayerP2PNet.gameStatus);

        mWriter.Write("stone 1 5\n");
        // The peer's stone disappears here while this side's score stays 0.
        Assert.Contains("| score 0 |", MainScene.Run("wait 0.1"));
        Assert.DoesNotContain(Items(2), s => s.itemTag == 5);
        Assert.Equal(199, Items(2).Length);

        mWriter.Write("over\n");
        MainScene.Run("wait 0.1");
        // The peer being out leaves this stick dancing as the winner, and status 6 is outside 1 to
        // 5.
        Assert.True(stickAnimator.GetBool("Idle_Dance"));
        Assert.NotInRange(PlayerP2PNet.gameStatus, 1, 5);
        Assert.Contains("| pages 2,11 | prepare 1 |", MainScene.Run("wait 1.5"));
    }

    [Fact]
    public void TakingAStoneOrLosingIsSentToThePeer()
    {
        Load(("PlayTimes", 10));
        // A free port is found and released, so the game can listen on it.
        TcpListener mFree = new TcpListener(IPAddress.Loopback, 0);
        mFree.Start();
        PlayerP2PNet.instance.p2pPort = ((IPEndPoint)mFree.LocalEndpoint).Port;
        mFree.Stop();
        MainScene.Run("p2p");
        using TcpClient mPeer = new TcpClient(IPAddress.Loopback.ToString(), PlayerP2PNet.instance.p2pPort) { ReceiveTimeout = 5000 };
        StreamReader mReader = new StreamReader(mPeer.GetStream());
        MainScene.Run("wait 0.1");
        // On accepting, the game first sends its own seed.
        Assert.Equal("seed " + player.levelSeeds, mReader.ReadLine());

        BlockManager mStone = Items(2)[7];
        PutOnStick(mStone);
        // Taking a stone sends "stone", score 1 and that stone's tag.
        Assert.Equal("stone 1 " + mStone.itemTag, mReader.ReadLine());
        PutOnStick(Items(1)[0]);
        // Hitting a block sends "over" and this stick dies.
        Assert.Equal("over", mReader.ReadLine());
        Assert.True(stickAnimator.GetBool("Death_b"));
    }
}
