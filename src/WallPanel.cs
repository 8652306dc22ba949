/*
 * Draggable wall panel with a damaged flag, whose interaction plays an interface sound and runs
 * the base interact methods only while damaged.
 */
using UltimateSurvival;
using UnityEngine;

public class WallPanel : DragableObject
{
    [HideInInspector]
    public bool damaged;
    /// <summary>
    /// Empty here, so damage has no effect unless a subclass overrides it.
    /// </summary>
    public virtual void setDamage(bool newDamage)
    {

    }

    [ContextMenu("damage")]
    public virtual void setDamageContext()
    {
    }

    public override void OnInteract(PlayerEventHandler player)
    {
        MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 5, false);

        if (damaged)
            baseMethodsOnIteract();

    }

    /// <summary>
    /// These empty overrides keep DragableObject's raycast handling from running for panels.
    /// </summary>
    public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
    {

    }
    public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
    {

    }
    public override void OnRaycastEnd(PlayerEventHandler player)
    {

    }

}
