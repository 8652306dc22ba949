/*
 * Makes a monitor interactable: looking at it shows the use prompt in the first crosshair message
 * slot, and each interaction swaps the screen material and toggles cam. Start saves the renderer's
 * material and shows emptymaterial in its place. Every handler except OnRaycastEnd returns early
 * while the local player is dragging an object or the drag animation plays.
 */
using UnityEngine;
using UltimateSurvival;

public class CrainMonitorController : InteractableObject
{
    public Material emptymaterial;
    public Camera cam;
    
    private Material oldmat;
    private bool istool = false;
    public void Start() {
        oldmat = GetComponent<MeshRenderer>().material;
        GetComponent<MeshRenderer>().material = emptymaterial;
    }

    public override void OnInteract(PlayerEventHandler player)
    {
        if (GameController.LocalPlayer.DragObject.Active ||
            GameController.LocalPlayer.DragObjectAnimation.Active)
            return;

        base.OnInteract(player);
        MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 5, false);
        // istool starts false, so the first interaction restores the saved material and disables
        // cam. The next one shows emptymaterial and enables cam again.
        GetComponent<MeshRenderer>().material = istool ? emptymaterial : oldmat;
        istool = !istool;
        cam.enabled = !istool;
        GameController.Crossair.m_CurrentCrosshair.SetActive(false);
        GameController.Crossair.listOfMessages[0].Toggle(true, true);
        GameController.Crossair.listOfMessages[0].SetText (Language.Get(KeyTranslation.Use));
    }

    public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.LocalPlayer.DragObject.Active ||
            GameController.LocalPlayer.DragObjectAnimation.Active)
            return;

        // The base class always receives true, while the prompt below uses the real
        // allowInteraction value.
        base.OnRaycastStart(player, true);

        GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
    }

    public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.LocalPlayer.DragObject.Active ||
            GameController.LocalPlayer.DragObjectAnimation.Active)
            return;

        base.OnRaycastUpdate(player, allowInteraction);

        GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
    }

    public override void OnRaycastEnd(PlayerEventHandler player)
    {
        // There is no drag check here, so the prompt is hidden even while dragging.
        base.OnRaycastEnd(player);

        GameController.Crossair.listOfMessages[0].Toggle(false, false);
    }
}
