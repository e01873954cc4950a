/*
 * Runs a two-player match over one TCP connection carrying newline-terminated UTF-8 text lines.
 * With no address it listens; on the first accepted peer it sends its own seed and starts at once.
 * With an address it connects and waits for the peer's seed line. Update polls the stream each
 * frame, keeps partial text until a newline arrives and dispatches each whole line. A seed starts
 * the same map, a stone line removes the peer's stone and an over line ends the match as a win
 * here. Local stone pickups and losses go out through the public methods.
 */
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System.Text;

public class PlayerP2PNet : MonoBehaviour
{
    public static PlayerP2PNet instance;
    public static int gameStatus = 0;//0 waiting 1 playing 6 over
    public int gameOverType = 0;//0 not achevie 1 the other player is out
    public string p2pAddress = string.Empty;//empty: listen
    public int p2pPort = 7777;
    private TcpListener p2pListener;
    private TcpClient p2pClient;
    private byte[] p2pBuffer = new byte[4096];
    private string p2pReceived = string.Empty;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// 双人模式按钮: 没有对方地址时等待连接, 否则连接对方
    /// </summary>
    public void GameP2PStart()
    {
        if (p2pAddress == string.Empty)
        {
            // The previous listener is stopped so a second press can bind the same port again.
            if (p2pListener != null) p2pListener.Stop();
            p2pListener = new TcpListener(IPAddress.Any, p2pPort);
            p2pListener.Start();
        }
        else
        {
            try
            {
                p2pClient = new TcpClient(p2pAddress, p2pPort);
            }
            catch (SocketException)
            {
                // A refused connection leaves the client null, and Update then does nothing.
                p2pClient = null;
            }
        }
    }

    void Update()
    {
        if (p2pListener != null && p2pListener.Pending())
        {
            p2pClient = p2pListener.AcceptTcpClient();
            // Only one peer is accepted; the listener is dropped right after, so later connections
            // are not taken.
            p2pListener.Stop();
            p2pListener = null;
            // The seed goes out before this side starts, so both players draw the same map from
            // it.
            GameP2PSend("seed " + PlayerController.instance.levelSeeds);
            GameP2PMatch(PlayerController.instance.levelSeeds);
        }
        if (p2pClient == null) return;
        NetworkStream mStream = p2pClient.GetStream();
        // All bytes waiting now are appended; a read may end mid-line, which the loop below leaves
        // in the buffer.
        while (mStream.DataAvailable)
        {
            int mLength = mStream.Read(p2pBuffer, 0, p2pBuffer.Length);
            p2pReceived += Encoding.UTF8.GetString(p2pBuffer, 0, mLength);
        }
        int mEnd;
        // The null check stops dispatch after an "over" line, because GameP2PEnd closes and clears
        // the client.
        while (p2pClient != null && (mEnd = p2pReceived.IndexOf('\n')) >= 0)
        {
            string mLine = p2pReceived.Substring(0, mEnd);
            p2pReceived = p2pReceived.Substring(mEnd + 1);
            GameP2PReceive(mLine);
        }
    }

    /// <summary>
    /// 开始比赛: 双方用同一个种子绘制同一个地图
    /// </summary>
    private void GameP2PMatch(string mSeeds)
    {
        PlayerController mPlayer = PlayerController.instance;
        mPlayer.levelSeeds = mSeeds;
        mPlayer.gameMode = 1;
        gameStatus = 1;
        gameOverType = 0;
        mPlayer.GameStart();
        mPlayer.StartCoroutine(mPlayer.GameDrawMap());
    }

    private void GameP2PReceive(string mLine)
    {
        string[] mWords = mLine.Split(' ');
        if (mWords[0] == "seed")
        {
            // Substring(5) drops "seed " and keeps the rest whole, so "seed 4.2" gives "4.2".
            GameP2PMatch(mLine.Substring(5));
        }
        else if (mWords[0] == "stone")
        {
            // The stone id is the third word; the peer's score in the second word is not used
            // here.
            PlayerController.instance.GameDrawDestroyStone(int.Parse(mWords[2]), false);
        }
        else if (mWords[0] == "over")
        {
            gameOverType = 1;
            GameP2PEnd();
            PlayerController.instance.StartCoroutine(PlayerController.instance.GameOver());
        }
    }

    private void GameP2PSend(string mLine)
    {
        byte[] mData = Encoding.UTF8.GetBytes(mLine + "\n");
        p2pClient.GetStream().Write(mData, 0, mData.Length);
    }

    private void GameP2PEnd()
    {
        gameStatus = 6;
        p2pClient.Close();
        p2pClient = null;
    }

    /// <summary>
    /// 拿到石头: 告诉对方分数和石头
    /// </summary>
    public void GameP2PScoreUpdated(int mScore, int mStoneId)
    {
        // The line reads "stone score id", for example "stone 1 5" for score 1 and stone 5.
        GameP2PSend(string.Format("stone {0} {1}", mScore, mStoneId));
    }

    /// <summary>
    /// 本方出局: 告诉对方, 比赛结束
    /// </summary>
    public void GameOver()
    {
        // Only status 1 to 5 counts as playing, so nothing is sent before a match or after status
        // 6.
        if (gameStatus >= 1 && gameStatus <= 5)
        {
            GameP2PSend("over");
            GameP2PEnd();
        }
    }
}
