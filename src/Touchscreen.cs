/*
 * Moves the main camera from the player's view onto an in-world screen and back, switching the
 * player between walking and UI interaction. Entering through enableCamera mutes player sound,
 * reparents the camera under the target transform, turns off movement and raycasting, frees the
 * cursor, and tweens the camera into place with DOTween. Once the camera arrives, it nudges the
 * world camera forward until the monitor canvas fits the view. disableCamera reverses this through
 * coroutineFunc, tweening back to the saved local pose and parent and restoring FOV and movement
 * input. Pause and tutorial menus use a lighter path that only swaps input, cursor and raycasting,
 * and restores the remembered input map on exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TigerForge;
using UltimateSurvival;
using Evlemex.OccupyMars.Cameras;
using Evlemex.OccupyMars.BuildingRoomSystem;
using Evlemex.OccupyMars.UI;
using UnityEngine;
using Doors;
using UltimateSurvivalMod;
using Evlemex.OccupyMars.GameSettings;
using Evlemex.OccupyMars.UI.Components;

public class Touchscreen : MonoSingleton<Touchscreen>
{
    /// <summary>
    /// Object whose screen the camera is on; null means no screen is open. Enter and exit code
    /// branch on it to decide whether to save the camera's home pose and whether a close still has
    /// work to do.
    /// </summary>
    [HideInInspector]
    public GameObject lastTouchscreen;

    private GameObject malePlayer;
    public Camera m_Camera;

    /// <summary>
    /// Local position and rotation of the world camera, captured only on the first entry;
    /// coroutineFunc tweens the camera back to them.
    /// </summary>
    private Vector3 mainCameraPosition;
    private Quaternion mainCameraRotation;
    /// <summary>
    /// Parent to reattach on exit. Start sets it to the player, and entering only overwrites it
    /// when no screen was open, so hopping from one screen to another keeps the original parent.
    /// </summary>
    private Transform lastParent;
    /// <summary>
    /// FOV from the game settings, captured on entry and handed back to the UI camera on exit.
    /// </summary>
    public float oldFov = 60;

    public UnityEngine.EventSystems.EventSystem eventSystem;
    /// <summary>
    /// Current enter or move tween. It is killed before a new move or an exit so that two tweens
    /// never drive the camera transform at once.
    /// </summary>
    private Sequence seq;
    /// <summary>
    /// True when entering a screen switched the flashlight off; coroutineFunc toggles it back and
    /// clears the flag.
    /// </summary>
    public bool lastFlashlightState;

    private Monitor2 currentMonitor2;
    public Monitor2 CurrentMonitor2 { get => currentMonitor2; private set => currentMonitor2 = value; }

    /// <summary>
    /// Input map that was active before a pause or tutorial menu opened, reapplied by
    /// coroutineFuncPauseMenu.
    /// </summary>
    private RewiredInputManager.InputMap mapBeforePause;

    private bool isBlocked = false;
    /// <summary>
    /// Set true at the start of the enableCamera and pause paths, and false at the end of both exit
    /// coroutines.
    /// </summary>
    public bool IsBlocked { get => isBlocked; set { isBlocked = value; } }

    /// <summary>
    /// Raised at the end of coroutineFunc, after control has been handed back to the player; the
    /// pause-menu exit does not raise it.
    /// </summary>
    public event Action OnTouchscreenExited;
    #region Monitor adjusting
    /// <summary>
    /// True from the start of entry until the forward-nudging loop ends, or at once false when the
    /// target has no Monitor2.
    /// </summary>
    private bool isAdjusting = false;
    public bool IsAdjusting { get => isAdjusting; set { isAdjusting = value; } }

    /// <summary>
    /// Used both as the realtime wait between nudges and as the duration of each nudge tween.
    /// </summary>
    [SerializeField, Header("Adjusting camera to monitor references")] float adjustingSpeed = 0.005f;
    /// <summary>
    /// Distance added to the world camera's local z on each nudge.
    /// </summary>
    [SerializeField] float zOffset = 0.025f;

    [SerializeField] RadioPanel radioPanel;
    public RadioPanel RadioPanel { get => radioPanel; }

    [SerializeField] Coroutine adjustingCoroutine;
    public Coroutine AdjustingCoroutine => adjustingCoroutine;

    #endregion

    /// <summary>
    /// Handle of the running exit coroutine. While it is non-null, disableCamera returns early, so
    /// a second close request during the exit tween is ignored; coroutineFunc clears it when done.
    /// </summary>
    Coroutine corDisable = null;
    // Use this for initialization
    void Start()
    {
        // Clearing the selection means no UI element starts focused.
        eventSystem = GameObject.Find("Rewired Event System").GetComponent<UnityEngine.EventSystems.EventSystem>();
        malePlayer = GameController.LocalPlayer.gameObject;
        lastParent = malePlayer.transform;
        m_Camera = Camera.main;
        eventSystem.SetSelectedGameObject(null);
    }

    /// <summary>
    /// Setup shared by all enter paths: locks the scroll, sets the FOV lerp to 60, mutes the player
    /// mixer, hides the grab message and turns off the CO2 scrubber outlines; DisableCameraBase
    /// undoes the toggler part.
    /// </summary>
    public void enableCameraBase()
    {
        CameraTypeToggler toggler = GameController.LocalPlayer.GetComponent<CameraTypeToggler>();
        toggler.canScroll = false;
        toggler.SetFovLerp(60);
        SoundManager.Instance.Mute(SoundManager.Instance.playerMixer);
        GameController.Crossair.m_GrabMessageParent.SetActive(false);

        foreach (var outline in GameControllerSecond.Instance.actualCO2ScrubberTriggers)
        {
            outline.cO2Scrubber.toogleOutlines(false);
        }
    }

    public void enableCamera(Transform where, Vector3 transition, Vector3 angles, GameObject lastTouchscreenParam, float movingTime = Evlemex.OccupyMars.Utils.Keys.Values.TouchscreenValue.SHOW_TIME, float FOV = 45)
    {
        // IsBlocked is set before the coroutine starts, so it already reads true during the
        // one-frame delay.
        IsBlocked = true;
        enableCameraBase();
        PlayerAnimatorController.Instance.ResetLayer();
        StartCoroutine(enableCameraEnumerator(where, transition, angles, lastTouchscreenParam, movingTime, FOV));
    }
    public IEnumerator enableCameraEnumerator(Transform where, Vector3 transition, Vector3 angles, GameObject lastTouchscreenParam, float movingTime, float FOV)
    {
        Touchscreen.Instance.IsAdjusting = true;
        // Everything below runs on the next frame.
        yield return null;
        if (lastTouchscreen == null) lastParent = m_Camera.transform.parent;
        oldFov = Values.Game.FOV;
        GameController.Instance.touchscreenStarted = true;
        // Lowered while the camera sits close to the screen; SetNearCliping sets it back to 0.1
        // 0.3 s after an exit begins.
        m_Camera.nearClipPlane = 0.039f;

        // Only on the first entry are the helmet canvases faded, the clock faded in and the home
        // pose stored; switching screens keeps the pose of the original view.
        if (lastTouchscreen == null)
        {
            foreach (CanvasFade fade in PlayerTouchscreen.Instance._canvasFade)
            {
                if (fade != null)
                {
                    fade.stopFading();
                    fade.ChangeFade(false);
                }
            }
            GameControllerSecond.helmetGUI.UIClock.ChangeFade(true);
            mainCameraPosition = GameController.WorldCamera.transform.localPosition;
            mainCameraRotation = GameController.WorldCamera.transform.localRotation;
        }
        // Reparenting first makes transition and angles local to where.
        m_Camera.transform.parent = where;

        lastTouchscreen = lastTouchscreenParam;
        GameControllerSecond.Instance.RaycastManager.enabled = false;
        // Controllers are disabled and the velocity zeroed so the player body neither moves nor
        // keeps drifting while the screen is in use.
        malePlayer.GetComponent<CharacterController>().enabled = false;
        malePlayer.GetComponent<CCDrivenController>().enabled = false;
        malePlayer.GetComponent<CCDrivenController>().m_CurrentVelocity = new Vector3(0, 0, 0);

        CurrentMonitor2 = where.gameObject.GetComponent<Monitor2>();

        // When the door animation's piece has more than one room, the first two rooms are both
        // notified; otherwise only the room the selector reports as current is.
        if (GameController.Instance.doorAnimation && GameController.Instance.doorAnimation.pieceParameters && GameController.Instance.doorAnimation.pieceParameters.RoomHandler.Rooms.Count > 1)
        {
            GameController.Instance.doorAnimation.pieceParameters.RoomHandler.Rooms[0].ManageInteriorObjectOnTabletShow(CurrentMonitor2);
            GameController.Instance.doorAnimation.pieceParameters.RoomHandler.Rooms[1].ManageInteriorObjectOnTabletShow(CurrentMonitor2);
        }
        else if (BuildingRoomSelector.Instance.ActualRoomController.GetActualRoom())
            BuildingRoomSelector.Instance.ActualRoomController.GetActualRoom().ManageInteriorObjectOnTabletShow(CurrentMonitor2);

        GameController.WorldCamera.GetComponent<WorldCamera>().EnableUICamera();
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.Confined;

        malePlayer.GetComponent<UltimateSurvival.PlayerInputHandler>().buidableCircleActive = false;
        seq = DOTween.Sequence();

        // Position and rotation tween together over movingTime.
        seq.Append(m_Camera.transform.DOLocalMove(transition, movingTime));
        seq.Join(m_Camera.transform.DOLocalRotate(angles, movingTime, RotateMode.Fast));

        GameController.WorldCamera.GetComponent<WorldCamera>().SetUICameraFOV(FOV);

        var toggler = GameController.LocalPlayer.GetComponent<CameraTypeToggler>();
        // In third person, the TPP camera and mouse look are switched off; coroutineFunc turns
        // them back on.
        if (toggler.cameraType == CameraTypeToggler.CameraType.TPP)
        {
            toggler.TPPCamera.SetActive(false);
            toggler.mouseLook.enabled = false;
        }

        GameControllerSecond.RewiredInput.setTouchscreenInput();

        yield return seq.WaitForCompletion();
        // With no Monitor2 the flashlight is switched off by default; a monitor can opt out
        // through DisableLightOnUse. It is toggled only if it is on and was not already switched
        // off by an earlier entry.
        bool flashlightShouldBeDisabled = true;
        if (CurrentMonitor2 != null)
        {
            flashlightShouldBeDisabled = CurrentMonitor2.DisableLightOnUse;
        }
        if (flashlightShouldBeDisabled && PlayerAndSuitParams.Instance.flashLightEnabled() && !lastFlashlightState)
        {
            lastFlashlightState = true;
            PlayerAndSuitParams.Instance.forceToogleFlashlight();
        }
        // The forward nudging runs only for a Monitor2 target; otherwise adjusting ends here.
        if (CurrentMonitor2)
        {
            Touchscreen.Instance.IsAdjusting = true;
            AdjustCameraToMonitor();
        }
        else
        {
            Touchscreen.Instance.IsAdjusting = false;
        }

        GameController.Crossair.m_CurrentCrosshair.SetActive(false);

        // lastTouchscreen is used rather than CurrentMonitor2, because Monitor2 is read from that
        // object here.
        var monitor2 = lastTouchscreen.GetComponent<Monitor2>();
        if (monitor2)
        {
            monitor2.EnablePanel(false);
        }
    }

    /// <summary>
    /// Unlike enableCamera, the coroutine started here leaves the camera where it is and only hands
    /// control to the UI.
    /// </summary>
    public void enableCameraPauseMenu(Transform where, Vector3 transition, Vector3 angles, GameObject lastTouchscreenParam, float movingTime = Evlemex.OccupyMars.Utils.Keys.Values.TouchscreenValue.SHOW_TIME, float FOV = 45)
    {
        IsBlocked = true;
        enableCameraBase();
        GameController.LocalPlayer.GetComponent<CameraTypeToggler>().ResetFov();
        StartCoroutine(enableCameraPauseMenuEnumerator(where, transition, angles, lastTouchscreenParam, movingTime, FOV));
    }
    /// <summary>
    /// Runs in one step with no frame delay and does not set IsBlocked; it saves the current input
    /// map before switching to touchscreen input.
    /// </summary>
    public void enableCameraTutorialMenu(Transform where, Vector3 transition, Vector3 angles, GameObject lastTouchscreenParam, float movingTime = Evlemex.OccupyMars.Utils.Keys.Values.TouchscreenValue.SHOW_TIME, float FOV = 45)
    {
        enableCameraBase();
        GameControllerSecond.Instance.RaycastManager.enabled = false;

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.Confined;

        mapBeforePause = GameControllerSecond.RewiredInput.LastInputMap;
        GameControllerSecond.RewiredInput.setTouchscreenInput();
    }
    public IEnumerator enableCameraPauseMenuEnumerator(Transform where, Vector3 transition, Vector3 angles, GameObject lastTouchscreenParam, float movingTime, float FOV)
    {
        yield return null;

        GameController.Crossair.m_CurrentCrosshair.SetActive(false);
        if (lastTouchscreen == null)
        {
            foreach (CanvasFade fade in PlayerTouchscreen.Instance._canvasFade)
            {
                if (fade != null)
                {
                    fade.stopFading();
                    fade.ChangeFade(false);
                }
            }
        }

        // stop aim state when pause menu is opened
        RaycastData raycastData = GameController.LocalPlayer.RaycastData.Get();
        // Ends the hover on any interactable under the aim and clears the stored raycast, so the
        // object does not stay in its aimed-at state behind the menu.
        if (raycastData)
        {
            if (raycastData.ObjectIsInteractable)
            {
                raycastData.InteractableObject.OnRaycastEnd(GameController.LocalPlayer);
            }

            GameController.LocalPlayer.RaycastData.Set(null);
        }

        GameControllerSecond.Instance.RaycastManager.enabled = false;

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.Confined;

        // Saved before switching, so coroutineFuncPauseMenu can return to it.
        mapBeforePause = GameControllerSecond.RewiredInput.LastInputMap;
        GameControllerSecond.RewiredInput.setTouchscreenInput();
    }

    /// <summary>
    /// Same steps as the pause-menu coroutine without ending the raycast, plus it turns on the
    /// "PlayerMovement" map through SetMapWithoutRemeberIt alongside touchscreen input.
    /// </summary>
    public IEnumerator enableCameraTutorialMenuEnumerator(Transform where, Vector3 transition, Vector3 angles, GameObject lastTouchscreenParam, float movingTime, float FOV)
    {
        yield return null;

        GameController.Crossair.m_CurrentCrosshair.SetActive(false);
        if (lastTouchscreen == null)
        {
            foreach (CanvasFade fade in PlayerTouchscreen.Instance._canvasFade)
            {
                if (fade != null)
                {
                    fade.stopFading();
                    fade.ChangeFade(false);
                }
            }
        }
        GameControllerSecond.Instance.RaycastManager.enabled = false;

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.Confined;

        mapBeforePause = GameControllerSecond.RewiredInput.LastInputMap;
        GameControllerSecond.RewiredInput.setTouchscreenInput();
        GameControllerSecond.RewiredInput.SetMapWithoutRemeberIt("PlayerMovement", true);
    }

    /// <summary>
    /// Kills the running tween and tweens to a new local pose. Here the FOV is tweened on m_Camera
    /// itself, while entry sets it on the UI camera.
    /// </summary>
    public void MoveToAnotherPosition(Vector3 touchscreenTransition, Vector3 angles, float movingTime, float fov)
    {
        seq.Kill();
        seq = DOTween.Sequence();
        seq.Append(m_Camera.transform.DOLocalMove(touchscreenTransition, movingTime));
        seq.Join(m_Camera.transform.DOLocalRotate(angles, movingTime, RotateMode.Fast));
        seq.Join(m_Camera.DOFieldOfView(fov, movingTime));
    }

    /// <summary>
    /// Counterpart of the toggler changes in enableCameraBase.
    /// </summary>
    private void DisableCameraBase()
    {
        GameControllerSecond.cameraTypeToggler.canScroll = true;
        GameControllerSecond.cameraTypeToggler.ResetFovLerp();
    }

    /// <summary>
    /// Lets the close be triggered from the component's context menu in the editor.
    /// </summary>
    [ContextMenu("disable")]
    public void disableCameraContex()
    {
        disableCamera();
    }

    /// <summary>
    /// A call with no argument binds to this overload rather than the optional-parameter one, so
    /// disableCamera() does nothing while PlayerTouchscreen is opened; passing a time skips this
    /// check.
    /// </summary>
    public void disableCamera()
    {
        if (!PlayerTouchscreen.Instance.opened)
        {
            disableCamera(Evlemex.OccupyMars.Utils.Keys.Values.TouchscreenValue.HIDE_TIME);
        }
    }
    public void disableCamera(float movingTime = Evlemex.OccupyMars.Utils.Keys.Values.TouchscreenValue.HIDE_TIME)
    {
        // Drag reset, tween kill and deselection run before the guards, so they happen even when
        // the close itself is ignored.
        GameControllerSecond.Instance.ItemDragHandler.ResetDrag();
        GameControllerSecond.Instance.ItemDragHandler.ResetMove();
        seq.Kill();
        eventSystem.SetSelectedGameObject(null);

        if (corDisable != null)
        {
            return;
        }
        // if camera is not anymore in a touchscreen i must end this method, in case we accidentaly called it after it already ended before
        if (!lastTouchscreen)
        {
            return;
        }

        GameController.Crossair.m_CurrentCrosshair.SetActive(true);

        foreach (CanvasFade fade in PlayerTouchscreen.Instance._canvasFade)
        {
            if (fade != null)
            {
                fade.stopFading();
                fade.ChangeFade(true);
            }
        }

        GameControllerSecond.helmetGUI.UIClock.stopFading();
        GameControllerSecond.helmetGUI.UIClock.ChangeFade(false);

        // Reparenting before the tween makes mainCameraPosition apply in the original parent's
        // space.
        m_Camera.transform.parent = lastParent;
        corDisable = StartCoroutine(coroutineFunc(movingTime));

        // Delayed so that the near plane stays small while the camera is still close to the
        // screen.
        Invoke("SetNearCliping", 0.3f);


        if (GameControllerSecond.Instance.TipsController.inTutorial)
        {
            GameControllerSecond.Instance.TipsController.Init();
        }

        DisableCameraBase();
    }
    /// <summary>
    /// Pause-menu exit: there is no reparenting or camera tween, only UI and input restoration.
    /// </summary>
    public void disableCameraPauseMenu(float movingTime = Evlemex.OccupyMars.Utils.Keys.Values.TouchscreenValue.HIDE_TIME)
    {
        seq.Kill();
        eventSystem.SetSelectedGameObject(null);

        GameController.Crossair.m_CurrentCrosshair.SetActive(true);

        foreach (CanvasFade fade in PlayerTouchscreen.Instance._canvasFade)
        {
            if (fade != null)
            {
                fade.stopFading();
                fade.ChangeFade(true);
            }
        }
        corDisable = StartCoroutine(coroutineFuncPauseMenu(movingTime));
        DisableCameraBase();
    }
    public void disableCameraTutorialMenu(float movingTime = Evlemex.OccupyMars.Utils.Keys.Values.TouchscreenValue.HIDE_TIME)
    {
        seq.Kill();
        eventSystem.SetSelectedGameObject(null);

        GameController.Crossair.m_CurrentCrosshair.SetActive(true);

        foreach (CanvasFade fade in PlayerTouchscreen.Instance._canvasFade)
        {
            if (fade != null)
            {
                fade.stopFading();
                fade.ChangeFade(true);
            }
        }
        corDisable = StartCoroutine(coroutineFuncPauseMenu(movingTime));
        DisableCameraBase();
    }

    private void SetNearCliping()
    {
        m_Camera.nearClipPlane = 0.1f;
    }
    /// <summary>
    /// Order: disable the panel, restore the flashlight, tween home, then hand back physics,
    /// cursor, raycasting and input only after the tween completes.
    /// </summary>
    IEnumerator coroutineFunc(float movingTime = 4)
    {
        Debug.LogError("Closing monitor stared");
        Monitor2 monitor2 = lastTouchscreen.GetComponent<Monitor2>();
        if (monitor2)
        {
            monitor2.DisablePanel();
        }


        if (lastFlashlightState)
        {
            PlayerAndSuitParams.Instance.forceToogleFlashlight();
        }
        Sequence sequence = DOTween.Sequence();
        sequence.Append(m_Camera.transform.DOLocalMove(mainCameraPosition, movingTime));
        sequence.Join(m_Camera.transform.DOLocalRotate(mainCameraRotation.eulerAngles, movingTime, RotateMode.Fast));

        // The UI camera FOV is set at once, not tweened.
        GameController.WorldCamera.GetComponent<WorldCamera>().SetUICameraFOV(oldFov);

        var CTT = GameController.LocalPlayer.GetComponent<CameraTypeToggler>();
        if (CTT.cameraType == CameraTypeToggler.CameraType.TPP)
        {
            CTT.TPPCamera.SetActive(true);
        }

        Debug.LogError("Closing monitor before sequence");

        yield return sequence.WaitForCompletion();

        Debug.LogError("Closing monitor after sequence");
        GameController.WorldCamera.GetComponent<WorldCamera>().DisableUICamera();
        if (GameController.Instance.doorAnimation && GameController.Instance.doorAnimation.pieceParameters && GameController.Instance.doorAnimation.pieceParameters.RoomHandler.Rooms.Count > 1)
        {
            GameController.Instance.doorAnimation.pieceParameters.RoomHandler.Rooms[0].ManageInteriorObjectOnTabletHide();
            GameController.Instance.doorAnimation.pieceParameters.RoomHandler.Rooms[1].ManageInteriorObjectOnTabletHide();
        }
        else if (BuildingRoomSelector.Instance.ActualRoomController.GetActualRoom())
            BuildingRoomSelector.Instance.ActualRoomController.GetActualRoom().ManageInteriorObjectOnTabletHide();

        GameControllerSecond.Instance.RaycastManager.enabled = true;
        SoundManager.Instance.UnMute(SoundManager.Instance.playerMixer);


        malePlayer.GetComponent<CharacterController>().enabled = true;
        malePlayer.GetComponent<CCDrivenController>().enabled = true;

        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;

        malePlayer.GetComponent<UltimateSurvival.PlayerInputHandler>().buidableCircleActive = true;

        // After the tween, the panel is disabled again unless the player's raycast now rests on
        // that same monitor, so a screen the player is still looking at keeps its panel.
        if (lastTouchscreen != null)
        {
            monitor2 = lastTouchscreen.GetComponent<Monitor2>();
            if (monitor2)
            {
                if (GameController.LocalPlayer.RaycastData.Get() == null ||
                    GameController.LocalPlayer.RaycastData.Get().InteractableObject == null ||
                    GameController.LocalPlayer.RaycastData.Get().InteractableObject.GetComponent<Monitor2>() != monitor2)
                {
                    monitor2.DisablePanel();
                }
            }
        }

        // Clearing this marks no screen as open, so the next entry captures a fresh home pose and
        // parent.
        lastTouchscreen = null;

        Debug.LogError("Closing monitor in progress");

        GameController.Instance.touchscreenStarted = false;

        if (CTT.cameraType == CameraTypeToggler.CameraType.TPP)
        {
            CTT.mouseLook.enabled = true;
        }

        CTT.canScroll = true;
        corDisable = null;

        GameController.Crossair.m_GrabMessageParent.SetActive(true);

        // Movement input is restored only when the player is neither lying nor sitting.
        if (!GameController.LocalPlayer.Lie.Active && !GameController.LocalPlayer.Sit.Active)
        {
            GameControllerSecond.RewiredInput.setPlayerMovementInput();
        }

        m_Camera.transform.localScale = new Vector3(1, 1, 1);
        lastFlashlightState = false;

        IsBlocked = false;
        OnTouchscreenExited?.Invoke();
        Debug.LogError("Closing monitor ended");
    }

    /// <summary>
    /// Completes within its first step: it restores raycasting, sound, cursor lock and the build
    /// circle, clears lastTouchscreen and reapplies mapBeforePause.
    /// </summary>
    IEnumerator coroutineFuncPauseMenu(float movingTime = 4)
    {
        GameControllerSecond.Instance.RaycastManager.enabled = true;
        SoundManager.Instance.UnMute(SoundManager.Instance.playerMixer);

        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;

        malePlayer.GetComponent<UltimateSurvival.PlayerInputHandler>().buidableCircleActive = true;

        lastTouchscreen = null;

        GameController.Instance.touchscreenStarted = false;

        GameController.Crossair.m_GrabMessageParent.SetActive(true);


        GameControllerSecond.RewiredInput.setLastInputMap(mapBeforePause);

        IsBlocked = false;
        yield break;
    }

    #region CameraToMonitorAdjusting
    public void AdjustCameraToMonitor()
    {
        adjustingCoroutine = StartCoroutine(AdjustingCameraToMonitorCoroutine());
    }

    /// <summary>
    /// Without a canvasToSwitchEnable, monitor stays null, IsUIRectVisible returns true and the
    /// loop ends at once. After the loop, DOKill stops any nudge still in flight.
    /// </summary>
    IEnumerator AdjustingCameraToMonitorCoroutine()
    {
        RectTransform monitor = null;
        if (CurrentMonitor2.canvasToSwitchEnable)
            monitor = CurrentMonitor2.canvasToSwitchEnable.GetComponent<RectTransform>();

        while (!IsUIRectVisible(monitor, m_Camera))
        {
            AdjustingCameraToMonitor(zOffset);

            yield return new WaitForSecondsRealtime(adjustingSpeed);
        }

        GameController.WorldCamera.transform.DOKill();

        if (isAdjusting)
        {
            isAdjusting = false;
        }

        adjustingCoroutine = null;
    }

    void AdjustingCameraToMonitor(float zOffset = 0.01f)
    {
        // Example: local z 0.30 with zOffset 0.025 targets 0.325, tweened over adjustingSpeed.
        // SetUpdate(true) lets it run regardless of timeScale, matching the realtime wait.
        Vector3 targetPosition = GameController.WorldCamera.transform.localPosition + new Vector3(0f, 0f, zOffset);
        GameController.WorldCamera.transform.DOLocalMove(targetPosition, adjustingSpeed).SetUpdate(true);
    }

    /// <summary>
    /// Returns true for a null rect or camera and for rects taller than wide, which ends the
    /// adjusting loop at once. Otherwise it needs every world corner inside viewport 0..1 and not
    /// behind the camera, and the centre inside the screen's pixel bounds. For example, a corner at
    /// viewport x 1.02 returns false, and the camera is nudged again.
    /// </summary>
    public bool IsUIRectVisible(RectTransform rectTransform, Camera camera)
    {
        if (rectTransform == null || camera == null)
            return true;

        if (rectTransform.rect.width < rectTransform.rect.height)
            return true;

        Vector3[] worldCorners = new Vector3[4];
        rectTransform.GetWorldCorners(worldCorners);

        // Check corners are visible
        foreach (var corner in worldCorners)
        {
            Vector3 viewportPoint = camera.WorldToViewportPoint(corner);
            if (viewportPoint.x < 0 || viewportPoint.x > 1 ||
                viewportPoint.y < 0 || viewportPoint.y > 1 ||
                viewportPoint.z < 0)
            {
                return false;
            }
        }

        // Check is center of UI element is visible
        Vector3 screenPoint = camera.WorldToScreenPoint(rectTransform.position);
        if (screenPoint.x < 0 || screenPoint.x > Screen.width ||
            screenPoint.y < 0 || screenPoint.y > Screen.height ||
            screenPoint.z < 0)
        {
            return false;
        }

        return true;
    }
    #endregion
}
