/*
 * Music asset for IMusicQueuePusher with priority, delay and end-by-time settings; ClipID returns
 * a random entry of musicToPlay on each read, and MusicFinished raises OnMusicFinished with this
 * asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Music Player", menuName = "Sounds/Music Player")]
public class MusicPlayer : ScriptableObject, IMusicQueuePusher
{
    [SerializeField] private int priority;
    [SerializeField] private float timeAfterToPlayMusic;
    [SerializeField] private bool endByTime;
    
    [SerializeField] private List<int> musicToPlay = new List<int>();

    public int ClipID
    {
        get
        {
            // Successive reads can return different IDs; with entries {4, 7}, Range(0, 2) yields
            // index 0 or 1, so the result is 4 or 7.
            int rand = UnityEngine.Random.Range(0, musicToPlay.Count);
            return musicToPlay[rand];
        }
    }

    public List<AudioClip> Clips { get; set; }
    public int Priority => priority;
    public float TimeAfterToPlayMusic => timeAfterToPlayMusic;
    public bool EndByTime => endByTime;

    public event Action<IMusicQueuePusher> OnMusicFinished;

    public void MusicFinished()
    {
        OnMusicFinished?.Invoke(this);
    }
}
