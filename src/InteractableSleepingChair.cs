/*
 * Handles a chair the local player sleeps in. Interacting is refused while dragging or when
 * interactions are locked; otherwise it plays a sound, hands the camera point and the chair to the
 * day cycle, and turns off raycasts. Sit switches to third person, plays the sit and then the idle
 * animation, and turns the player to face the chair. The interaction ends when the sleep panel
 * closes or the player wakes, and each handler unsubscribes itself.
 */
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using Evlemex.OccupyMars.Utils.Keys;

public class InteractableSleepingChair : InteractableChair
{
    public Transform camPos, LookAtTransform;
    /// <summary>
    /// World position where the sit animation begins, read through AnimationStartPosition.
    /// </summary>
    [SerializeField] Transform animationStartTransform;

    public Vector3 AnimationStartPosition
    {
        get { return animationStartTransform.position; }
    }

    /// <summary>
    /// In the crouch and jump branches the crouch is force-stopped and WaitForActivity runs instead
    /// of sleep starting right away.
    /// </summary>
    public override void OnInteract(PlayerEventHandler player)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active) return;
        if (!Interactable) return;
        if (InteractionsLocked)
        {
            MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.YouCantDoThat), Values.NotificationValue.LOW_PRIORITY, false, Color.red);
            return;
        }

        CameraTypeToggler toggler = GameControllerSecond.cameraTypeToggler;
        // Stores the current camera type with the animator controller before Sit can switch it.
        PlayerAnimatorController.Instance.CacheCamera(toggler.cameraType);

        if (player == GameController.LocalPlayer.Crouch.Active)
        {
            GameController.LocalPlayer.Crouch.ForceStop();
            StartCoroutine(WaitForActivity(player, GameController.LocalPlayer.Crouch));
        }
        else if (player == GameController.LocalPlayer.Jump.Active)
        {
            GameController.LocalPlayer.Crouch.ForceStop();
            StartCoroutine(WaitForActivity(player, GameController.LocalPlayer.Jump));
        }
        else
        {
            MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 5, false);
            MonoSingleton<PlayerDayCycle>.Instance.OnSleepChairInteraction(camPos, this);
            MonoSingleton<GameControllerSecond>.Instance.RaycastManager.enabled = false;
            InvokeOnInteractEvent();
        }
    }

    /// <summary>
    /// Forces third person if in FPP, starts sitting and, after 2 seconds, the idle sit; the player
    /// is turned on the horizontal plane to face the chair.
    /// </summary>
    public override void Sit()
    {
        CameraTypeToggler toggler = GameControllerSecond.cameraTypeToggler;
        if (toggler.cameraType == CameraTypeToggler.CameraType.FPP)
            toggler.changeCamera();

        sitActivity.TryStart();
        ExecuteAfter.Delay(2f, () => { sitIdleActivity.TryStart(); });

        OnRaycastEnd(GameController.LocalPlayer);

        GameControllerSecond.RewiredInput.setDefaultInput();

        Quaternion newRot = Quaternion.LookRotation((FlatVector.Get(transform.position) - FlatVector.Get(GameController.LocalPlayer.transform.position)));
        GameController.LocalPlayer.transform.rotation = newRot;

        PlayerAnimatorController.Instance.SetSit(true);
    }

    /// <summary>
    /// Each end handler removes itself, so it runs once per subscription.
    /// </summary>
    public void onSleepPanelDisabled()
    {
        InvokeOnInteractEndEvent();
        GameControllerSecond.TimerPanel.OnPanelDisabled -= onSleepPanelDisabled;
    }

    public void onPlayerWakeUp()
    {
        InvokeOnInteractEndEvent();
        MonoSingleton<PlayerDayCycle>.Instance.OnWakeUpAction -= onPlayerWakeUp;
    }
}
