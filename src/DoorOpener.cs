using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;

/// <summary>
/// A lever or handle that opens and closes a door or drawer (drawerToOpen) when the player interacts with it.
/// </summary>
public class DoorOpener : InteractableObject
{
    public Door drawerToOpen;

    public override void OnInteract(PlayerEventHandler player)
    {
        base.OnInteract(player);
        if (drawerToOpen != null)
            drawerToOpen.OnInteract(player);
    }
}
