/*
 * Serializable playlist record of a name and its clips; the two-argument constructor keeps the
 * caller's list reference, not a copy.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlaylistsContainer
{
    public List<AudioClip> playlist = new List<AudioClip>();
    public string playlistName;

    public PlaylistsContainer () 
    {
    }

    public PlaylistsContainer(List<AudioClip> playlist, string name)
    {
        this.playlist = playlist;
        this.playlistName = name;
    }
}
