using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;

/// <summary>
/// A lever or handle that works a door (or drawer) standing elsewhere: using it uses the door, which knows which
/// opener moved it.
/// </summary>
public class DoorOpener : InteractableObject
{
    public Door drawerToOpen;

    public override void OnInteract(PlayerEventHandler player)
    {
        if (drawerToOpen != null)
            drawerToOpen.OnInteractWrap(player, this, true);
    }
}
