/*
 * Interactable that shows a "Pay respect" crosshair prompt. On interaction it disables player
 * input and movement, triggers the salute animation, and restores control once the animator leaves
 * the "Salute" state. The raycast start, raycast update and interact handlers return early while
 * the player drags an object. canInteract blocks a second salute until the coroutine finishes.
 */
using Evlemex.OccupyMars.QuestSystem;
using Evlemex.OccupyMars.Utils.Keys;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class PayRespects : InteractableObject
{
    private PlayerInputHandler inputhandler;
    private CCDrivenController drivenController;
    private bool canInteract = true;

    private void Start()
    {
        drivenController = GameController.LocalPlayer.GetComponent<CCDrivenController>();
    }

    public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active) return;

        // Passes true whatever allowInteraction says.
        base.OnRaycastStart(player, true);
        GameController.Crossair.m_CurrentCrosshair.SetActive(true);
    }

    public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.LocalPlayer.DragObject.Active
                || GameController.LocalPlayer.DragObjectAnimation.Active) return;

        // Message slot 0 carries the prompt; its colour and visibility follow allowInteraction.
        GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
        GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
        GameController.Crossair.listOfMessages[0].SetText("Pay respect");
    }

    public override void OnRaycastEnd(PlayerEventHandler player)
    {
        base.OnRaycastEnd(player);

        GameController.Crossair.listOfMessages[0].Toggle(false, false);
        // The prompt text is replaced with a single space when the raycast ends.
        GameController.Crossair.listOfMessages[0].SetText(" ");
    }

    public override void OnInteract(PlayerEventHandler player)
    {
        if (GameController.LocalPlayer.DragObject.Active
                || GameController.LocalPlayer.DragObjectAnimation.Active) return;

        if (!inputhandler)
        {
            // Found on the player's root at the first interaction and then cached.
            inputhandler = player.transform.root.GetComponent<PlayerInputHandler>();
        }
        if (canInteract)
        {
            // Cleared before the coroutine starts and set again only at its end.
            canInteract = false;
            inputhandler.enabled = false;
            drivenController.enabled = false;
            PlayerAnimatorController.Instance.animator.SetTrigger(Keys.PlayerAnimatorKeys.PAY_RESPECT);
            StartCoroutine(PayRespect());
        }
    }

    private IEnumerator PayRespect()
    {
        // The one-second wait gives the trigger time to reach "Salute". If that state is not
        // active by then, the loop exits at once and control returns after about one second.
        yield return new WaitForSeconds(1f);

        AnimatorStateInfo currState = PlayerAnimatorController.Instance.animator.GetCurrentAnimatorStateInfo(0);
        // Polls layer 0 once per frame until its state is no longer "Salute".
        while (currState.IsName("Salute"))
        {
            currState = PlayerAnimatorController.Instance.animator.GetCurrentAnimatorStateInfo(0);
            yield return null;
        }
        drivenController.enabled = true;
        canInteract = true;
        inputhandler.enabled = true;
    }
}
