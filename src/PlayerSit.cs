/*
 * Lets the local player sit on a chair and turns the chair to face them. OnInteract returns early
 * while dragging or while a sit activity is active, and defers through WaitForActivity while
 * crouching or jumping. Otherwise it calls Sit directly, or, when IsPlayerInRadius fails, has
 * PlayerForceMover walk the player to the chair with Sit as the callback. Sit starts the sit
 * activity and the delayed sit-idle activity and runs RotateTowardsPlayer, which finally aligns
 * the player and sets the animator's sit flag. FlatVector drops the y component, so angles and
 * distances are measured in the horizontal plane.
 */
using UnityEngine;
using System.Collections;
using UltimateSurvival;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.UI.Notification;

public class InteractableChair : InteractableObject
{
    /// <summary>
    /// Maximum degrees the chair turns per frame in RotateTowardsPlayer.
    /// </summary>
    private float rotationSpeed = 13f;
    /// <summary>
    /// The player counts as in range only when the horizontal distance is strictly between these
    /// two values.
    /// </summary>
    private float minDistance = 0.6f;
    private float maxDistance = 1f;

    public bool Interactable { get => sitActivitiesInactive; }
    private bool sitActivitiesInactive { get => !sitActivity.Active && !sitIdleActivity.Active; }
    protected Activity sitActivity { get => GameController.LocalPlayer.Sit; }
    protected Activity sitIdleActivity { get => GameController.LocalPlayer.SitIdle; }
    public override void OnInteract(PlayerEventHandler player)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active) return;
        if (!Interactable) return;
        var cameraToggler = GameControllerSecond.cameraTypeToggler;
        PlayerAnimatorController.Instance.CacheCamera(cameraToggler.cameraType);

        if (player == GameController.LocalPlayer.Crouch.Active)
        {
            StartCoroutine(WaitForActivity(player, GameController.LocalPlayer.Crouch));
            return;
        }
        if (player == GameController.LocalPlayer.Jump.Active)
        {
            StartCoroutine(WaitForActivity(player, GameController.LocalPlayer.Jump));
            return;
        }
        if (!IsPlayerInRadius(GameController.LocalPlayer))
        {
            // Being too close (under 0.6) and too far (1 or more) both take this path.
            GameController.PlayerForceMover.ForceMoveTo(transform.position, Sit);
            return;
        }
        Sit();

    }

    public virtual void Sit()
    {
        var cameraToggler = GameControllerSecond.cameraTypeToggler;
        if (cameraToggler.cameraType == CameraTypeToggler.CameraType.FPP)
            cameraToggler.changeCamera();
        sitActivity.TryStart();
        // SitIdle is started through ExecuteAfter.Delay with 2, after the sit activity has been
        // started.
        ExecuteAfter.Delay(2, () => { sitIdleActivity.TryStart(); });
        // Called here to hide the crosshair message once sitting begins.
        OnRaycastEnd(GameController.LocalPlayer);
        GameControllerSecond.RewiredInput.setDefaultInput();
        StartCoroutine(RotateTowardsPlayer(GameController.LocalPlayer));
    }

    /// <summary>
    /// Polls every 0.1 seconds after force-stopping, then re-enters OnInteract so every check runs
    /// again.
    /// </summary>
    protected IEnumerator WaitForActivity(PlayerEventHandler player, Activity activity)
    {
        activity.ForceStop();
        while (activity.Active)
        {
            yield return new WaitForSeconds(0.1f);
        }
        OnInteract(player);
    }

    public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active) return;
        if (!sitActivitiesInactive) return;

        if (!MonoSingleton<PlayerDayCycle>.Instance.underSleep)  
        {
            // Passes true to the base and to the toggle regardless of allowInteraction; only the
            // text color in OnRaycastUpdate follows that flag.
            base.OnRaycastStart(player, true);
            GameController.Crossair.listOfMessages[0].Toggle(true, true);
            GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Use));
           

        }
    }
    public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active) return;
        if (!sitActivitiesInactive) return;
        GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
        if (!MonoSingleton<PlayerDayCycle>.Instance.underSleep)  
        {
            GameController.Crossair.listOfMessages[0].Toggle(true, true);
            GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Use));
        }
    }
    public override void OnRaycastEnd(PlayerEventHandler player)
    {
        base.OnRaycastEnd(player);
        DisableCrosshair();
    }
    private static void DisableCrosshair()
    {
        GameController.Crossair.listOfMessages[0].Toggle(false, false);
        GameController.Crossair.listOfMessages[0].SetText("");
    }
    private IEnumerator RotateTowardsPlayer(PlayerEventHandler player)
    {
        var targetRotation = Quaternion.LookRotation(FlatVector.Get(player.transform.position) - FlatVector.Get(transform.position));
       
        // RotateTowards lands on the target once it is within one step, which ends the loop; for
        // example, a 90-degree turn at 13 degrees per frame takes 7 frames.
        while (transform.rotation != targetRotation)
        {
            transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, rotationSpeed);

            yield return null;
        }
        var playerTargetRot = Quaternion.LookRotation(FlatVector.Get(transform.position) - FlatVector.Get(player.transform.position));

        // The player is turned to face the chair only after the chair has finished turning.
        GameController.LocalPlayer.transform.rotation = playerTargetRot;
        PlayerAnimatorController.Instance.SetSit(true);
    }

    public bool IsPlayerInRadius(PlayerEventHandler player)
    {
        // A player more than 0.3 units above the chair is out of range; any height below the chair
        // passes.
        if(player.transform.position.y - this.transform.position.y>0.3f)
        {
            return false;
        }
        var playerPos = FlatVector.Get(player.transform.position);
        var chairPos = FlatVector.Get(transform.position);
        // For example, a horizontal distance of 0.8 is in range, while 0.5 and 1.0 are not.
        return Vector3.Distance(playerPos, chairPos) < maxDistance && Vector3.Distance(playerPos, chairPos) > minDistance;
    }
}

public static class FlatVector
{
    /// <summary>
    /// Extension form of Get.
    /// </summary>
    public static Vector3 Flat(this Vector3 vector)
    {
        return Get(vector);
    }

    public static Vector3 Get(Vector3 coordinates)
    {
        return new Vector3(coordinates.x, 0, coordinates.z);
    }
}
