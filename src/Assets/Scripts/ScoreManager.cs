/*
 * Holds the score and announces each change. Reset and AddScore both go through SetScore, which
 * passes the new total to the static ScoreUpdated listeners when any are attached.
 */
using UnityEngine;
using System;

public class ScoreManager : MonoBehaviour
{
    public static ScoreManager instance;
    public static Action<int> ScoreUpdated;
    public int Score { get; private set; }

    void Awake()
    {
        instance = this;
    }

    public void Reset()
    {
        SetScore(0);
    }

    public void AddScore(int mAddTotal)
    {
        SetScore(Score + mAddTotal);
    }

    private void SetScore(int mScore)
    {
        Score = mScore;
        if (ScoreUpdated != null)
        {
            ScoreUpdated(Score);
        }
    }
}
