/*
 * Supplies clips, priority and timing to a music queue, and raises OnMusicFinished with itself as
 * the argument.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IMusicQueuePusher
{
    int ClipID { get; }
    List<AudioClip> Clips { get; set; }
    int Priority { get; }
    float TimeAfterToPlayMusic { get; }
    bool EndByTime { get; }

    event Action<IMusicQueuePusher> OnMusicFinished;
}
