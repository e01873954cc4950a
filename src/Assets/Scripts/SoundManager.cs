/*
 * Plays effects on one AudioSource and music on another, through the static instance set in Awake.
 * An effect replaces the current clip and restarts it. The music methods act only on the music
 * source.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;
    public AudioClip tapAudio, errorAudio, gameOver, gameOverSuccess, beginMusic, gameMusic;
    public AudioSource soundSource, musicSource;
    public int soundStatus = 0;//0 sound on
    public int soundMusicType = 2;//0 no music 1 menu music 2 game music

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// 播放音效
    /// </summary>
    /// <param name="mIsStop">先停止正在播放的音效</param>
    /// <param name="mIsCheck">声音开启时才播放</param>
    public void PlaySound(AudioClip mClip, bool mIsStop, bool mIsCheck)
    {
        // soundStatus 0 means sound on, so with mIsCheck any other value skips the clip. With
        // mIsCheck false the clip plays regardless.
        if (mIsCheck && soundStatus != 0) return;
        if (mIsStop)
        {
            soundSource.Stop();
        }
        soundSource.clip = mClip;
        soundSource.Play();
    }

    public bool IsMusicOn()
    {
        return musicSource.isPlaying;
    }

    public void Stop()
    {
        musicSource.Stop();
    }

    public void PlayMusic(AudioClip mClip)
    {
        musicSource.clip = mClip;
        musicSource.Play();
    }

    public void PauseMusic()
    {
        musicSource.Pause();
    }

    public void ResumeMusic()
    {
        musicSource.UnPause();
    }
}
