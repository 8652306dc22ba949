/*
 * Lets the local player lie down on a bed and hands the sleep off to PlayerDayCycle. OnInteract
 * runs a chain of guards: dragging, locked interactions, a held item, an unfinished build and the
 * player's location. If the player is crouching, jumping or airborne, it defers to a
 * WaitForActivity coroutine that blocks the bed and later calls OnInteract again. The raycast
 * callbacks show or hide the first crosshair message using the same build and location tests, plus
 * the time panel and sleep state. The two end handlers raise the interact-end event and
 * unsubscribe themselves, so each subscription fires once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using static UltimateSurvivalMod.GameControllerSecond;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.Utils.Keys;

public class Bed : InteractableObject
{
    /// <summary>
    /// Forwarded unchanged to PlayerDayCycle.OnBedInteraction on every successful use.
    /// </summary>
    [SerializeField]
    private SleepingMode sleepingMode = SleepingMode.ROVER_BED;

    /// <summary>
    /// Cleared while a WaitForActivity coroutine runs, so further presses do nothing until the
    /// retry; it can also be set from outside through SetInteractable.
    /// </summary>
    private bool interactable = true;
    public Transform camPos;
    public BuildStepByStep BSBS;

    [SerializeField]
    private Transform animationStartTransform;
    /// <summary>
    /// Reads the serialized transform directly, so animationStartTransform must be assigned before
    /// this is read.
    /// </summary>
    public Vector3 AnimationStartPosition
    {
        get { return animationStartTransform.position; }
    }
    public Transform LookAtTransform;
    public bool questForceWakeUp = false;

    /// <summary>
    /// Passed with questForceWakeUp to OnBedInteraction as they are; the defaults are hour 8 and
    /// minutes 0.
    /// </summary>
    [SerializeField]
    private int questForceMinutesWakeUp = 0;
    [SerializeField]
    private int questForceHourWakeUp = 8;
    public void SetInteractable(bool interactable)
    {
        this.interactable = interactable;
    }
    public override void OnInteract(PlayerEventHandler player)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active) return;
        if (InteractionsLocked)
        {
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.YouCantDoThat), Values.NotificationValue.LOW_PRIORITY, false, Color.red, 16, InfoPanelManager.MType.Info);
            return;
        }
        if (interactable)
        {
            // A held item blocks sleeping silently, with no message.
            var equippedItem = GameController.LocalPlayer.EquippedItem.Get();

            if (equippedItem != null)
            {
                return;
            }
            // The bed works only when it has no build steps or its progress has reached the
            // maximum, for example Progres 3 with CompletMax 3.
            if (BSBS == null || BSBS.Progres >= BSBS.CompletMax)
            {
                // A bed with a BuildStepByStep passes this location test outright; a bed without
                // one needs the player in the light trigger or in the Inside state.
                if (BSBS != null || MonoSingleton<CrainManipulation>.Instance.RPC.inLightEnabler.IsPlayerInTrigger() ||
                MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Inside)
                {
                    PlayerAnimatorController.Instance.CacheCamera(cameraTypeToggler.cameraType);
                    if (player == GameController.LocalPlayer.Crouch.Active)
                    {
                        GameController.LocalPlayer.Crouch.ForceStop();
                        // The Activity overload force-stops crouch again, waits until it ends,
                        // pauses 2 more seconds and then retries.
                        StartCoroutine(WaitForActivity(player, GameController.LocalPlayer.Crouch));
                    }
                    else if (player == GameController.LocalPlayer.Jump.Active)
                    {
                        GameController.LocalPlayer.Crouch.ForceStop();
                        // Crouch is stopped here too; the coroutine then force-stops the jump and
                        // waits for it to finish.
                        StartCoroutine(WaitForActivity(player, GameController.LocalPlayer.Jump));
                    }
                    else if (!GameController.LocalPlayer.IsGrounded.Get())
                    {
                        GameController.LocalPlayer.Crouch.ForceStop();
                        // Uses the Value<bool> overload, which polls IsGrounded every 0.2 seconds
                        // until it is true.
                        StartCoroutine(WaitForActivity(player, GameController.LocalPlayer.IsGrounded));
                    }
                    else
                    {
                        SoundManager.Instance.PlayClip(SoundManager.Instance.interfaceSounds, SoundManager.Instance.interfaceClips, 5, false);
                        // Sleep mode, camera position and the forced wake-up settings all go to
                        // PlayerDayCycle together with this bed.
                        MonoSingleton<PlayerDayCycle>.Instance.OnBedInteraction(camPos, this, sleepingMode,questForceWakeUp,questForceHourWakeUp,questForceMinutesWakeUp);
                        // Raycasting is disabled here, and nothing in this class turns it back on.
                        GameControllerSecond.Instance.RaycastManager.enabled = false;
                        InvokeOnInteractEvent();
                    }
                }
            }
        }
    }
    

    /// <summary>
    /// Polls every 0.2 seconds; a value that never becomes true keeps the bed non-interactable
    /// indefinitely.
    /// </summary>
    private IEnumerator WaitForActivity(PlayerEventHandler player, Value<bool> activ)
    {
        interactable = false;
        while (!activ.Get())
        {
            yield return new WaitForSeconds(0.2f);
        }
        interactable = true;
        // Re-enters OnInteract, so every guard runs again against the current state.
        OnInteract(player);
    }

    private IEnumerator WaitForActivity(PlayerEventHandler player, Activity activ)
    {
        interactable = false;
        activ.ForceStop();
        while (activ.Active)
        {
            yield return new WaitForSeconds(0.2f);
        }
        yield return new WaitForSeconds(2f);
        interactable = true;
        OnInteract(player);
    }
    public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active) return;
        if (GameController.LocalPlayer.Lie.Active) return;
        // The prompt appears only when the time panel is hidden and the build is complete or
        // absent.
        if (!GameControllerSecond.TimerPanel.timePanel.enabled && (BSBS == null || BSBS.Progres >= BSBS.CompletMax))
        {
            if (!MonoSingleton<PlayerDayCycle>.Instance.underSleep)  
            {
                if (BSBS != null || MonoSingleton<CrainManipulation>.Instance.RPC.inLightEnabler.IsPlayerInTrigger() ||
                MonoSingleton<GameControllerSecond>.Instance.PlayerState1 == GameControllerSecond.PlayerState.Inside)
                {
                    // Always passes true to the base regardless of allowInteraction; that flag
                    // only affects the message toggle.
                    base.OnRaycastStart(player, true);
                    GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
                    GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Use));
                }
            }
        }
    }
    public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active) return;
        if (GameController.LocalPlayer.Lie.Active) return;
        GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);

        // This hide condition is the negation of OnRaycastStart's show tests. Any one of these
        // hides the prompt: an open time panel, an unfinished build, sleep, or a bed without build
        // steps while the player is outside both the light trigger and the Inside state.
        if (GameControllerSecond.TimerPanel.timePanel.enabled || (BSBS != null && BSBS.Progres < BSBS.CompletMax) || MonoSingleton<PlayerDayCycle>.Instance.underSleep ||
            (BSBS == null && !MonoSingleton<CrainManipulation>.Instance.RPC.inLightEnabler.IsPlayerInTrigger() &&
                MonoSingleton<GameControllerSecond>.Instance.PlayerState1 != GameControllerSecond.PlayerState.Inside))
        {
            GameController.Crossair.listOfMessages[0].Toggle(false, allowInteraction);
            GameController.Crossair.listOfMessages[0].SetText("");

        }
        else
        {
            if (!MonoSingleton<PlayerDayCycle>.Instance.underSleep)
            {
                GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
                GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Use));
            }
        }
    }
    public override void OnRaycastEnd(PlayerEventHandler player)
    {
        base.OnRaycastEnd(player);
        GameController.Crossair.listOfMessages[0].Toggle(false,false);
        GameController.Crossair.listOfMessages[0].SetText("");
    }

    /// <summary>
    /// Removes itself from TimerPanel.OnPanelDisabled after raising the end event, so it runs once
    /// per subscription.
    /// </summary>
    public void onSleepPanelDisabled()     
    {
        InvokeOnInteractEndEvent();
        GameControllerSecond.TimerPanel.OnPanelDisabled -= onSleepPanelDisabled;
    }

    /// <summary>
    /// Same one-shot pattern, against PlayerDayCycle.OnWakeUpAction.
    /// </summary>
    public void onPlayerWakeUp()
    {
        InvokeOnInteractEndEvent();
        MonoSingleton<PlayerDayCycle>.Instance.OnWakeUpAction -= onPlayerWakeUp;
    }
}
