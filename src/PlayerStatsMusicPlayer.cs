/*
 * MusicPlayer asset with an extra inspector-set TrashHold float.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Music Stats Player", menuName = "Sounds/Music Stats Player")]
public class PlayerStatsMusicPlayer : MusicPlayer
{
    [SerializeField] private float trashHold;

    public float TrashHold => trashHold;
}
