/*
 * Lets the player sit in a chair and sleep. Interaction requires empty hands and no dragging, a
 * complete linked build if one is set, and the player inside or reported by the crane's trigger.
 * Active crouch or jump is stopped first and the interaction retried. Sitting parents the player
 * to the seat, then WaitForSleep deactivates the player and starts a camera blend that calls back
 * here. OnBlendFinished while Awake runs ProceedSleep, which sets up a cutscene camera and
 * switches the state to Sleep; GoToSleep enters this sequence without seating.
 */
using UnityEngine;
using UltimateSurvival;
using UltimateSurvivalMod;
using WarMedicine;
using Utils;
using System.Collections;
using Evlemex.OccupyMars.GameSettings;

public class SitChair : InteractableObject, ICameraBlend
{
    /// <summary>
    /// Parent for the seated player; the local offset comes from malePlayerPosition.
    /// </summary>
    public GameObject placeForPlayer;
    /// <summary>
    /// Moved on each sleep to the cutscene camera spot found near the chair.
    /// </summary>
    public Transform camPos;
    /// <summary>
    /// When set, sitting waits for its progress to reach CompletMax, and the location check is
    /// treated as passed.
    /// </summary>
    public BuildStepByStep BSBS;
    /// <summary>
    /// Invoked once per sleep start, from both the seat path and GoToSleep.
    /// </summary>
    public sleepEvent OnStartSleep;

    /// <summary>
    /// Cleared while WaitForActivity waits out crouch or jump, so repeat interactions are ignored.
    /// </summary>
    private bool interactable = true;
    public Vector3 malePlayerPosition = new Vector3(0, -0.133f, -0.3f);

    IntroBase.IntroMissionController missionController;
    /// <summary>
    /// Camera handed to the sleep cutscene; refreshed on each interaction.
    /// </summary>
    Camera currentCamera = null;
    int hourToWakeUp = 3;

    private enum SleepState
    {
        Sleep,
        Awake
    }

    /// <summary>
    /// Awake until ProceedSleep runs. It decides whether a finished blend starts the cutscene or
    /// only adjusts rendering.
    /// </summary>
    SleepState sleepState;

    void Start()
    {
        sleepState = SleepState.Awake;
        currentCamera = GameController.WorldCamera;
    }

    public void Init(IntroBase.IntroMissionController intro)
    {
        missionController = intro;
    }

    public delegate void sleepEvent();

    public override void OnInteract(PlayerEventHandler player)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
        {
            return;
        }

        if (interactable && GameController.LocalPlayer.EquippedItem.Get() == null)
        {
            if ((BSBS == null || ((BSBS != null) && BSBS.Progres >= BSBS.CompletMax)))
            {
                if (BSBS != null ||
                    CrainManipulation.Instance.RPC.inLightEnabler.IsPlayerInTrigger() ||
                    GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Inside)
                {
                    CameraTypeToggler cameraToogler = player.GetComponent<CameraTypeToggler>();
                    if (cameraToogler.cameraType == CameraTypeToggler.CameraType.TPP)
                    {
                        cameraToogler.changeCamera();
                    }

                    // For a live handler this compares true with Crouch.Active, so the branch runs
                    // while crouching. The coroutine retries the whole interaction later, and the
                    // return prevents sitting now.
                    if ((bool)player == GameController.LocalPlayer.Crouch.Active)
                    {
                        GameController.LocalPlayer.Crouch.ForceStop();
                        StartCoroutine(WaitForActivity(player, GameController.LocalPlayer.Crouch));
                        return;
                    }
                    else if ((bool)player == GameController.LocalPlayer.Jump.Active)
                    {
                        GameController.LocalPlayer.Crouch.ForceStop();
                        StartCoroutine(WaitForActivity(player, GameController.LocalPlayer.Jump));
                        return;
                    }

                    base.OnInteract(player);
                    SoundManager.Instance.PlayClip(SoundManager.Instance.interfaceSounds, SoundManager.Instance.interfaceClips, 5);

                    // Parenting makes the player follow the seat; zero local rotation aligns the
                    // player with the seat's axes.
                    GameController.LocalPlayer.transform.parent = placeForPlayer.transform;
                    GameController.LocalPlayer.transform.localPosition = malePlayerPosition;
                    GameController.LocalPlayer.transform.localRotation = Quaternion.Euler(0, 0, 0);

                    currentCamera = GameController.WorldCamera;
                    // Once asleep, another interaction reseats the player but starts no second
                    // sleep.
                    switch (sleepState)
                    {
                        case SleepState.Sleep:
                            return;
                    }

                    // Interaction and the crosshair prompt are turned off before sleep begins.
                    GameControllerSecond.Instance.CanInteract = false;
                    GameController.Crossair.listOfMessages[0].Toggle(false);
                    GameController.Crossair.listOfMessages[0].SetText("");

                    // The toggle flips state, so it is called only while the flashlight is on,
                    // which leaves it off.
                    if (PlayerAndSuitParams.Instance.flashlight.gameObject.activeSelf)
                    {
                        PlayerAndSuitParams.Instance.toogleFlashlight();
                    }

                    if (OnStartSleep != null)
                    {
                        OnStartSleep();
                    }

                    // Registers Skip as the skip-cutscene handler before the sleep coroutine
                    // starts.
                    GameControllerSecond.CutscenesDirectors.skipCutscene.Init(Skip);

                    StartCoroutine(WaitForSleep(hourToWakeUp));
                }
            }
        }
    }

    /// <summary>
    /// Force-stops the activity and polls every 0.2 s until it is inactive. It then waits 2 s more,
    /// restores interactable and re-enters OnInteract, so every check runs again.
    /// </summary>
    IEnumerator WaitForActivity(PlayerEventHandler player, Activity activ)
    {
        interactable = false;
        activ.ForceStop();
        while (activ.Active)
        {
            yield return new WaitForSeconds(0.2f);
        }
        yield return new WaitForSeconds(2);
        interactable = true;
        OnInteract(player);
    }

    /// <summary>
    /// Shows the use prompt only when the timer panel is hidden, the build is complete, the player
    /// is not sleeping and the location check passes. The base always receives true for
    /// allowInteraction.
    /// </summary>
    public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
        {
            return;
        }

        if (GameControllerSecond.TimerPanel.timePanel.enabled == false &&
            (BSBS == null ||
                (BSBS != null && BSBS.Progres >= BSBS.CompletMax)) &&
                (PlayerDayCycle.Instance.underSleep == false &&
                    (BSBS != null ||
                    CrainManipulation.Instance.RPC.inLightEnabler.IsPlayerInTrigger() ||
                    GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Inside)))
        {

            base.OnRaycastStart(player, true);
            GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
            GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Use));
        }
    }

    public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
    {
        if (GameController.LocalPlayer.DragObject.Active || GameController.LocalPlayer.DragObjectAnimation.Active)
        {
            return;
        }

        base.OnRaycastUpdate(player, true);

        // && binds tighter than ||, so the location test counts only when BSBS is null. Any
        // failing part hides the prompt on that update.
        if (GameControllerSecond.TimerPanel.timePanel.enabled == true ||
            (BSBS != null && BSBS.Progres < BSBS.CompletMax) ||
            (PlayerDayCycle.Instance.underSleep ||
                BSBS == null &&
                CrainManipulation.Instance.RPC.inLightEnabler.IsPlayerInTrigger() == false &&
                GameControllerSecond.Instance.PlayerState1 != GameControllerSecond.PlayerState.Inside))
        {
            GameController.Crossair.listOfMessages[0].Toggle(false);
            GameController.Crossair.listOfMessages[0].SetText("");
            return;
        }
        if (PlayerDayCycle.Instance.underSleep == false)
        {
            GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
            GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Use));
        }
    }

    public override void OnRaycastEnd(PlayerEventHandler player)
    {
        // Clears the prompt whenever the ray leaves the chair.
        base.OnRaycastEnd(player);
        GameController.Crossair.listOfMessages[0].Toggle(false);
        GameController.Crossair.listOfMessages[0].SetText("");
    }

    /// <summary>
    /// Starts sleep without seating: hides the touchscreen, fires OnStartSleep, registers Skip and
    /// runs the same coroutine as the seat path.
    /// </summary>
    public void GoToSleep(int hourToWakeUp)
    {
        PlayerTouchscreen.Instance.Hide();

        if (OnStartSleep != null)
        {
            OnStartSleep();
        }
        GameControllerSecond.CutscenesDirectors.skipCutscene.Init(Skip);

        StartCoroutine(WaitForSleep(hourToWakeUp));
    }

    IEnumerator WaitForSleep(int hourToWakeUp)
    {
        Debug.Log("Sit Chair :: WaitForSleep()");

        GameControllerSecond.Instance.CanInteract = false;

        QualityController.Instance.SetEnviromentRenderState(true);

        // Realtime wait, so the 0.1 s pause still ends when the time scale is zero.
        yield return new WaitForSecondsRealtime(0.1f);

        PlayerActivator.instance.DeactivatePlayer();

        GameController.Instance.sleepLimit = true;

        // Passes this chair as the ICameraBlend, so CameraBlend continues the sequence through
        // OnBlendFinished.
        CameraBlend.instance.Init(true, this, Evlemex.OccupyMars.Utils.Keys.Values.UtilsValues.CAMERA_BLEND_DURATION);
    }

    public void ProceedSleep()
    {
        GameControllerSecond.Instance.CanInteract = false;
        GameController.Crossair.listOfMessages[0].Toggle(false);

        CameraBlend.instance.ResetBlend(false);
        // Searches for a free spot around the chair for the cutscene camera. A result within 0.5
        // of the world origin is treated as no spot found.
        camPos.position = PositionFinder.instance.FindFreeSpot(transform, 8, 15, 15, false, Random.Range(0f, 180f), LayerMask.GetMask("ExplosionEffect"));

        if (camPos.position.magnitude <= 0.5f)
        {
            // Fallback places the camera at the chair plus (4, 4, 5), with different cutscene
            // timing values than a found spot.
            camPos.position = gameObject.transform.position + new Vector3(4, 4, 5);
            SimpleCutscene.instance.Init(currentCamera, transform, camPos, null,
                999f, 0f, 0f, 3f);
        }
        else
        {
            // A found spot is raised by 1.3 units.
            camPos.position = camPos.position + new Vector3(0, 1.3f, 0);
            SimpleCutscene.instance.Init(currentCamera, transform, camPos, null,
                999f, 3f, 1f, 3f);
        }

        // The state switches before the player is deactivated again, so the next blend finish
        // takes the Sleep branch.
        sleepState = SleepState.Sleep;
        SoundManager.Instance.PlayLoopForTime(SoundManager.Instance.musicAudio, SoundManager.Instance.GoodbackGroundLoop, 0, 100f);
        PlayerActivator.instance.DeactivatePlayer();
    }

    void Skip()
    {
        // Skipping the cutscene switches the force-update controller to instant.
        GameControllerSecond.Instance.forceUpdateController.changeToInstant();
    }

    /// <summary>
    /// Called when a camera blend ends. While Awake it restores rendering, notifies the current
    /// room, if any, of sleep and proceeds to the cutscene. While asleep it applies the render
    /// state conditioned on the player being inside.
    /// </summary>
    public void OnBlendFinished()
    {
        switch (sleepState)
        {
            case SleepState.Sleep:
                QualityController.Instance.SetEnviromentRenderStateWithPlayerInsideCondition(false);
                break;

            case SleepState.Awake:
                QualityController.Instance.SetEnviromentRenderState(true);
                // The room is fetched again for the call, and this null check guards that second
                // lookup.
                if (Evlemex.OccupyMars.BuildingRoomSystem.BuildingRoomSelector.Instance.ActualRoomController.GetActualRoom())
                {
                    Evlemex.OccupyMars.BuildingRoomSystem.BuildingRoomSelector.Instance.ActualRoomController.GetActualRoom().changeOnSleep(true);
                }
                ProceedSleep();
                break;
        }
    }
}
