/*
 * Serializable per-chunk music settings that a chunk name and coordinate string identify, exposed
 * through IMusicQueuePusher; picks a random clip ID from its list and raises OnMusicFinished with
 * itself when MusicFinished is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ChunkMusicPlayer : IMusicQueuePusher
{
    [SerializeField] private string chunkName;
    [SerializeField] private string chunkCoordinates;
    [SerializeField] private int priority;
    [SerializeField] private float timeAfterToPlayMusic;
    [SerializeField] private bool endByTime;
    
    [SerializeField] private List<int> musicToPlay = new List<int>();

    public int ClipID
    {
        get
        {
            // The int Range overload excludes its maximum, so three entries give an index of 0, 1
            // or 2; an empty list gives 0, and the indexer then throws.
            int rand = UnityEngine.Random.Range(0, musicToPlay.Count);
            return musicToPlay[rand];
        }
    }

    /// <summary>
    /// Clips is not serialized, so it stays null until a caller assigns it.
    /// </summary>
    public List<AudioClip> Clips { get; set; }
    public int Priority => priority;
    public float TimeAfterToPlayMusic => timeAfterToPlayMusic;
    public bool EndByTime => endByTime;
    public string ChunkCoordinates => chunkCoordinates;
    public string ChunkName => chunkName;

    public event Action<IMusicQueuePusher> OnMusicFinished;

    public void MusicFinished()
    {
        OnMusicFinished?.Invoke(this);
    }
}
