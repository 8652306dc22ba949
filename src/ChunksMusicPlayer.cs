/*
 * Asset that holds the inspector-edited array of per-chunk music settings.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Chunk Music Player", menuName = "Sounds/Chunk Music Player")]
public class ChunksMusicPlayer : ScriptableObject
{
    [SerializeField] private ChunkMusicPlayer[] chunkMusicPlayers;

    public ChunkMusicPlayer[] ChunkMusicPlayers => chunkMusicPlayers;
}
