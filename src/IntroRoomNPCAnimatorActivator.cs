/*
 * Groups NPC Animators by intro room and switches them on or off either all at once or for a
 * single room.
 */
using System;
using UnityEngine;

[Serializable]
public class roomIntroBase
{
    public int roomIndex;
    public Animator[] npcAnimators;
}

public class IntroRoomNPCAnimatorActivator : MonoBehaviour
{
    public roomIntroBase[] roomsIntroBase;

    /// <summary>
    /// Skips unassigned animator slots, so arrays with empty entries are tolerated here.
    /// </summary>
    public void DisableAllAnimators()
    {
        foreach(roomIntroBase roomBase in roomsIntroBase)
        {
            foreach(Animator anim in roomBase.npcAnimators)
            {
                if (anim)
                {
                    anim.enabled = false;
                }
            }
        }
    }
    /// <summary>
    /// Also forces AlwaysAnimate culling, so NPCs keep animating while they are off screen.
    /// </summary>
    public void EnableAllAnimators()
    {
        foreach (roomIntroBase roomBase in roomsIntroBase)
        {
            foreach (Animator anim in roomBase.npcAnimators)
            {
                if (anim)
                {
                    anim.enabled = true;
                    anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
                }
            }
        }
    }
    /// <summary>
    /// roomIndex is a position in roomsIntroBase, not the roomIndex field of an entry. Every
    /// animator in that room must be assigned, because each one is dereferenced.
    /// </summary>
    public void DisableAnimatorsInRoom(int roomIndex)
    {
        foreach (Animator anim in roomsIntroBase[roomIndex].npcAnimators)
        {
            anim.enabled = false;
        }
    }
    public void EnableAnimatorsInRoom(int roomIndex)
    {
        foreach (Animator anim in roomsIntroBase[roomIndex].npcAnimators)
        {
            anim.enabled = true;
        }
    }
}
