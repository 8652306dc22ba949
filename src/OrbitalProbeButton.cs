/*
 * Interaction point for the probe launcher in its parents: it shows the crosshair prompt and
 * starts an aiming session. All of its handlers except OnRaycastEnd do nothing while the local
 * player is dragging an object. The prompt stays hidden while any of the launcher's return flags
 * is set, and its text switches with aim.
 */
using Evlemex.OpenCoop.DebugCommands;
using Evlemex.OpenCoop.EntityObject;
using Evlemex.OpenCoop.Networking;
using UltimateSurvival;
using UnityEngine;

public class OrbitalProbeButton : InteractableObject
{
    private OrbitalProbe _OrbitalProbe;

    private void Start()
    {
        // Looked up once in Start, so the launcher has to be an ancestor of this button.
        _OrbitalProbe = GetComponentInParent<OrbitalProbe>();
    }

    public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
            return;

        // Passes true regardless of the allowInteraction it received.
        base.OnRaycastStart(player, true);
    }

    public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
            return;

        if(!_OrbitalProbe.back1 && !_OrbitalProbe.back2 && !_OrbitalProbe.back3)
            GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);

        // The text follows aim. Interact returns early while aiming, so the actual send is read
        // from input in OrbitalProbe.Update.
        if (!_OrbitalProbe.aim)
            GameController.Crossair.listOfMessages[0].SetText("Rozpocznij wyznaczanie kierunku");
        else
            GameController.Crossair.listOfMessages[0].SetText("Wyślij sonde");
    }

    public override void OnRaycastEnd(PlayerEventHandler player)
    {
        base.OnRaycastEnd(player);
        GameController.Crossair.listOfMessages[0].Toggle(false, false);
        // Clears the shared message slot so the prompt text doesn't linger for the next target.
        GameController.Crossair.listOfMessages[0].SetText(" ");
    }

    public override void OnInteract(PlayerEventHandler player)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
            return;

        // Plays interface clip 5 on every accepted interaction; Interact itself returns early if a
        // session is already running.
        MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds,
            MonoSingleton<SoundManager>.Instance.interfaceClips, 5, false);
        _OrbitalProbe.Interact(player.gameObject);
    }
}
