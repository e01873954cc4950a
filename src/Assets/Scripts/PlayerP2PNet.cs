using UnityEngine;

public class PlayerP2PNet : MonoBehaviour
{
    public static PlayerP2PNet instance;
    public static int gameStatus = 0;
    public int gameOverType = 0;

    void Awake()
    {
        instance = this;
    }

    public void GameP2PScoreUpdated(int mScore, int mStoneId)
    {
    }

    public void GameOver()
    {
    }
}
