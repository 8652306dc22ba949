/*
 * An interactable that runs the base interaction and plays interface clip 5, except while the
 * local player is dragging something.
 */
using UltimateSurvival;
using UltimateSurvival.Building;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using UnityEngine;

public class WaterLock : InteractableObject
{
    public Socket socket;
    public WaterHubManager waterHub;

    public override void OnInteract(PlayerEventHandler player)
    {
        // Returns before the base call, so during a drag or drag animation neither the interaction
        // nor the sound happens.
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active) return;

        base.OnInteract(player);
        MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 5, false);

    }
}
