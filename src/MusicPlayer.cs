using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays one looping track at a time on its AudioSource, which the scene routes to the Music mixer
/// group (the group AudioController ducks and the options volume sets).
/// </summary>
public class MusicPlayer : MonoBehaviour
{
    public AudioSource musicSource;
    public AudioClip menuTrack;

    void Awake()
    {
        if (musicSource == null)
            musicSource = GetComponent<AudioSource>();
        if (musicSource == null)
            musicSource = gameObject.AddComponent<AudioSource>();
    }

    // The game opens in the menus.
    void Start()
    {
        if (!musicSource.isPlaying)
            SwitchToMenuMusic();
    }

    public void SwitchToMenuMusic()
    {
        PlayTrack(menuTrack);
    }

    /// <summary>
    /// A random track of the level. With no tracks the music stops.
    /// </summary>
    public void SwitchToLevelMusic(List<AudioClip> tracks)
    {
        if (tracks == null || tracks.Count == 0)
            PlayTrack(null);
        else
            PlayTrack(tracks[Random.Range(0, tracks.Count)]);
    }

    /// <summary>
    /// A track that is already playing carries on instead of restarting.
    /// </summary>
    void PlayTrack(AudioClip track)
    {
        if (track == null)
        {
            musicSource.Stop();
            return;
        }

        if (musicSource.clip == track && musicSource.isPlaying)
            return;

        musicSource.Stop();
        musicSource.clip = track;
        musicSource.loop = true;
        musicSource.Play();
    }
}
