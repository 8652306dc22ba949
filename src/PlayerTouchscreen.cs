/*
 * Raises and lowers the player's wrist tablet, and switches the game between normal play and the
 * tablet, pause and tutorial screens. Show tweens the tablet toward newPos, fades the HUD canvases
 * out, disables interactables, hooks Hide to the cancel input and hands the camera to Touchscreen.
 * Hide reverses these steps, and makeSure, invoked movingTime later, restores the layers, the
 * camera clear flags and the camera parent. The canChange flag gates these transitions: Show
 * clears it, the first PlayerLookAtPiboy call while opened sets it, and Hide clears it until
 * Refresh sets it again. The pause and tutorial pairs pause and resume time around their own menus
 * without moving the tablet.
 */
using DG.Tweening;
using Evlemex.OccupyMars.Cameras;
using static Evlemex.OccupyMars.GameSettings.Values;
using Evlemex.OccupyMars.Player;
using Evlemex.OccupyMars.Scripts.Touchscreens;
using Evlemex.OccupyMars.UI.ChangePanel;
using Evlemex.OccupyMars.UI.Tips;
using Evlemex.OccupyMars.Utils.Keys;
using System;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;

public class PlayerTouchscreen : MonoSingleton<PlayerTouchscreen>
{
  public GameObject canvas;
  public Animator actor;
  public Transform forcePos;
  /// <summary>
  /// True from a successful Show until the end of Hide; PlayerLookAtPiboy does nothing while it is
  /// false.
  /// </summary>
  [HideInInspector]
  public bool opened;
  public Transform normalPos;
  public Transform newPos;
  public Transform pipboyTransform;
  /// <summary>
  /// Show sets its clear flags to Nothing and makeSure sets them back to Depth.
  /// </summary>
  [HideInInspector]
  public Camera toolCamera;
  public PipboyMaskForCrouch crouchMask;
  /// <summary>
  /// Fetched from the local player by the show methods on first use; Hide and HidePausePanel
  /// refresh mouse look only once it has been found.
  /// </summary>
  private CameraTypeToggler camerToggler;
  [SerializeField]
  private Evlemex.OccupyMars.UI.ChangePanel.ChangePanelGroup pipboyChangePanelGroup;
  /// <summary>
  /// Aspect-ratio table that ChangingCameraPosRotForTouchScreen searches for the entry nearest the
  /// current screen.
  /// </summary>
  [SerializeField]
  private PlayerTouchscreen.ResolutionBreakPoints[] resolutions;
  [SerializeField]
  private SkinnedMeshRenderer skinnedMeshRenderer;
  /// <summary>
  /// Blend shape that is weighted to 100 on show and to 0 on hide, for the X15 and Heavy suit
  /// profiles only.
  /// </summary>
  private const string shapeKeyRotation = "Tablet";
  public float FOV = 45f;
  /// <summary>
  /// These defaults are overwritten by ChangingCameraPosRotForTouchScreen during Show, and the
  /// pause and tutorial paths pass on whatever values it last left.
  /// </summary>
  public Vector3 touchscreenTransition = new Vector3(0.0f, 0.0f, 0.4f);
  public Vector3 touchscreenAngles = new Vector3(0.0f, 180f, 0.0f);
  /// <summary>
  /// One duration in seconds is shared by the tablet tweens, the Touchscreen camera moves, the
  /// makeSure delay and the Refresh wait.
  /// </summary>
  private float movingTime = 0.6f;
  [HideInInspector]
  public List<CanvasFade> _canvasFade = new List<CanvasFade>();
  [HideInInspector]
  public bool canChange = true;
  [SerializeField]
  private List<GameObject> tabletModel = new List<GameObject>();

  public Evlemex.OccupyMars.UI.ChangePanel.ChangePanelGroup PipboyChangePanelGroup => this.pipboyChangePanelGroup;

  public float MovingTime => this.movingTime;

  public event System.Action OnPipboyHide;

  /// <summary>
  /// Recorded by ShowPausePanel and restored by HidePausePanel, so pausing does not reveal a
  /// crosshair that was hidden.
  /// </summary>
  public bool LastCrosshairState { get; private set; }

  /// <summary>
  /// Takes the helmet GUI's fade canvases as the set that SetInterfaceVisible acts on.
  /// </summary>
  private void Awake() => this._canvasFade = GameControllerSecond.helmetGUI.FppCanvasFades;

  private void Start()
  {
    // When a save is being loaded and it records that the player had no helmet, the helmet-off
    // state is applied to the camera, HUD, animator, suit preview and game controller; a missing
    // key leaves the helmet on.
    if (DataManager.isLoadData && ES2.Exists("GameData?tag=PlayerHasHelmet") && !ES2.Load<bool>("GameData?tag=PlayerHasHelmet"))
    {
      GameControllerSecond.cameraTypeToggler.ToggleHelmetOn(false);
      GameControllerSecond.helmetGUI.SetActivePartHUDHelmetRemove(false);
      PlayerAnimatorController.Instance.ToogleHeadHelmet(false);
      MonoSingleton<SuitModelPreview>.Instance.HelmetPreviewChange(false);
      MonoSingleton<GameControllerSecond>.Instance.PlayerHasHelmet = false;
    }
    // With the HUD setting enabled the canvases stay as they are; otherwise they start faded out.
    if (Evlemex.OccupyMars.GameSettings.Values.Interface.ENABLE_HUD)
      return;
    this.SetInterfaceVisible(false);
  }

  public void Show()
  {
    if (MonoSingleton<Touchscreen>.Instance.IsBlocked)
      return;
    GameControllerSecond.helmetGUI.HelmetAllViews.EnableCanvases(false);
    // A second Show during a transition is ignored.
    if (!this.canChange)
      return;
    // The tablet cannot be raised while the player sits, lies, plays the drag-object animation, or
    // has walk direction blocked.
    if (GameController.LocalPlayer.Sit.Active || GameController.LocalPlayer.SitIdle.Active || GameController.LocalPlayer.Lie.Active || GameController.LocalPlayer.DragObjectAnimation.Active || GameController.LocalPlayer.GetComponent<PlayerAnimationController>().BlockWalkDirectionSet)
      return;
    foreach (GameObject gameObject in this.tabletModel)
      gameObject.layer = Values.LayerValue.FIRST_PERSON;
    // UI camera depth 1 here is paired with depth 0 in makeSure.
    GameController.WorldCamera.GetComponent<WorldCamera>().SetUICameraDeepth(1);
    this.opened = true;
    CameraBlend.instance.ResetBlend(false);
    // Any object being dragged is released before the tablet takes over input.
    if (GameController.LocalPlayer.SelectedDragableObject.Get() != null)
      GameController.LocalPlayer.SelectedDragableObject.Get().EndDragFunctionWrap();
    MonoSingleton<GameController>.Instance.InteractablesManager.enabled = false;
    DataManager.Instance.SaveFileManager.TakeScreenshot();
    this.toolCamera.clearFlags = CameraClearFlags.Nothing;
    // Cancel input now closes the tablet; Hide and OnDestroy remove this handler.
    PlayerInputHandler.OnCancel += new PlayerInputHandler.InputEvents(this.Hide);
    // DOKill stops any tween still running from an earlier Show or Hide, so the rotation and move
    // toward newPos start from the current pose without a competing tween.
    this.pipboyTransform.DOKill();
    this.pipboyTransform.DOLocalRotate(this.newPos.localRotation.eulerAngles, this.movingTime);
    this.pipboyTransform.DOLocalMove(this.newPos.localPosition, this.movingTime);
    if (MonoSingleton<ChangeSuitSystem>.Instance.SuitProfile == SuitProfile.X15 || MonoSingleton<ChangeSuitSystem>.Instance.SuitProfile == SuitProfile.Heavy)
    {
      int blendShapeCount = this.skinnedMeshRenderer.sharedMesh.blendShapeCount;
      this.skinnedMeshRenderer.SetBlendShapeWeight(this.skinnedMeshRenderer.sharedMesh.GetBlendShapeIndex(shapeKeyRotation), 100f);
    }
    MonoSingleton<PlayerDayCycle>.Instance.dustMaskStartPlayerTouchscreenShow(this.movingTime);
    // Stays false until PlayerLookAtPiboy runs, which also keeps Hide from acting during the
    // raise.
    this.canChange = false;
    bool playerHasHelmet = MonoSingleton<GameControllerSecond>.Instance.PlayerHasHelmet;
    this.SetInterfaceVisible(false);
    GameControllerSecond.InvokeEventMenu();
    this.canvas.SetActive(true);
    // Camera offsets must be chosen before enableCamera, because enableCamera receives
    // touchscreenTransition and touchscreenAngles.
    this.ChangingCameraPosRotForTouchScreen();
    MonoSingleton<Touchscreen>.Instance.enableCamera(this.transform, this.touchscreenTransition, this.touchscreenAngles, this.gameObject, this.movingTime, this.FOV);
    this.StartCoroutine(this.TabletAnimationCoroutine());
    this.StartCoroutine(this.ResetRaycastDataEnumerator());
    // The opening sound depends on whether the destroyed-base quest mode is active.
    if (DataManager.Instance.GetModeAdditional().Contains(GameModeAdditional.DestroyedBaseQuest))
      MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[108]);
    else
      MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.envSounds, MonoSingleton<SoundManager>.Instance.envClips, 4, false);
    GameControllerSecond.TargetManager.HideAllTargets();
    if (this.camerToggler == null)
      this.camerToggler = GameController.LocalPlayer.GetComponent<CameraTypeToggler>();
    // The tablet always opens on the "Idle" panel group.
    this.PipboyChangePanelGroup.EnableGroup("Idle");
    MonoSingleton<GameControllerSecond>.Instance.PlayerRemoteRangeObjectsIdGenerated = false;
    GameController.Crossair.m_CurrentCrosshair.SetActive(false);
  }

  /// <summary>
  /// Clears the crouch flag again every 0.05 s for as long as the animator still reads it as true,
  /// so the look animation starts only once crouch is off.
  /// </summary>
  private IEnumerator TabletAnimationCoroutine()
  {
    while (this.actor.GetBool(Keys.PlayerAnimatorKeys.CROUCH))
    {
      this.actor.SetBool(Keys.PlayerAnimatorKeys.CROUCH, false);
      yield return new WaitForSeconds(0.05f);
    }
    this.actor.SetBool(Keys.PlayerAnimatorKeys.PIPBOY_LOOK_START, true);
  }

  /// <summary>
  /// Shows the pause menu without raising the tablet. Unlike Show, it leaves canChange and opened
  /// unchanged after checking them, and it records crosshair visibility before hiding the
  /// crosshair.
  /// </summary>
  public void ShowPausePanel()
  {
    if (MonoSingleton<Touchscreen>.Instance.IsBlocked || !this.canChange)
      return;
    MonoSingleton<GameController>.Instance.InteractablesManager.enabled = false;
    DataManager.Instance.SaveFileManager.TakeScreenshot();
    bool playerHasHelmet = MonoSingleton<GameControllerSecond>.Instance.PlayerHasHelmet;
    this.SetInterfaceVisible(false);
    this.LastCrosshairState = GameController.Crossair.m_CurrentCrosshair.IsActive();
    GameController.Crossair.m_CurrentCrosshair.SetActive(false);
    TimeChanger.PauseTime();
    MonoSingleton<Touchscreen>.Instance.enableCameraPauseMenu(this.transform, this.touchscreenTransition, this.touchscreenAngles, this.gameObject, this.movingTime, this.FOV);
    MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.envSounds, MonoSingleton<SoundManager>.Instance.envClips, 4, false);
    MonoSingleton<SoundManager>.Instance.MuteSourcesForPause(true);
    if (this.camerToggler == null)
      this.camerToggler = GameController.LocalPlayer.GetComponent<CameraTypeToggler>();
    MonoSingleton<TipsController>.Instance.HidePanel();
    MonoSingleton<GameControllerSecond>.Instance.PauseMenuManager.EnablePauseMenuPanel();
    // A failure while hiding targets is logged and swallowed, so it does not propagate out of
    // ShowPausePanel after the menu is already enabled.
    try
    {
      GameControllerSecond.TargetManager.HideAllTargets();
    }
    catch
    {
      UnityEngine.Debug.LogError("Target manager error");
    }
  }

  /// <summary>
  /// Has no guard, and undoes ShowPausePanel in roughly reverse order: time, interactables, sound,
  /// camera, HUD, then crosshair.
  /// </summary>
  public void HidePausePanel()
  {
    TimeChanger.ResumeTime();
    MonoSingleton<GameController>.Instance.InteractablesManager.enabled = true;
    MonoSingleton<SoundManager>.Instance.MuteSourcesForPause(false);
    MonoSingleton<Touchscreen>.Instance.disableCameraPauseMenu(this.movingTime);
    bool playerHasHelmet = MonoSingleton<GameControllerSecond>.Instance.PlayerHasHelmet;
    this.SetInterfaceVisible(true);
    // The hotbar is hidden on return if it was visible.
    if (HotbarVisible.GetVisible())
      HotbarVisible.SetVisible(false);
    MonoSingleton<RGBcontroller>.Instance.UpdateKeysLists();
    GameController.Crossair.m_CurrentCrosshair.SetActive(this.LastCrosshairState);
    GameController.Crossair.RefreshCrosshair();
    MonoSingleton<GameControllerSecond>.Instance.PauseMenuManager.DisablePauseMenuPanel();
    if ((bool) this.camerToggler)
      this.camerToggler.RefreshMouseLook();
    GameControllerSecond.TargetManager.ShowAllTargets();
    // The tips panel, which ShowPausePanel hid, comes back only when the HUD is enabled and a
    // tutorial is running.
    if (!Evlemex.OccupyMars.GameSettings.Values.Interface.ENABLE_HUD || !MonoSingleton<TipsController>.Instance.inTutorial)
      return;
    MonoSingleton<TipsController>.Instance.ShowPanel();
  }

  [ContextMenu("ShowTutorualPanel")]
  public void ShowTutorialPanel(KeyTranslation keyTranslation)
  {
    if (!this.canChange)
      return;
    MonoSingleton<GameController>.Instance.InteractablesManager.enabled = false;
    GameController.Crossair.m_CurrentCrosshair.SetActive(false);
    TimeChanger.PauseTime();
    MonoSingleton<Touchscreen>.Instance.enableCameraTutorialMenu(this.transform, this.touchscreenTransition, this.touchscreenAngles, this.gameObject, this.movingTime, this.FOV);
    GameControllerSecond.RewiredInput.setTouchscreenInput();
    GameControllerSecond.TargetManager.HideAllTargets();
    if (this.camerToggler == null)
      this.camerToggler = GameController.LocalPlayer.GetComponent<CameraTypeToggler>();
    MonoSingleton<GameControllerSecond>.Instance.TutorialMenuManager.EnableTutorialPanel(keyTranslation);
    GameController.LocalPlayer.GetComponent<PlayerInputHandler>().IsDuringTutorialMenu = true;
  }

  [ContextMenu("HideTutorialPanel")]
  public void HideTutorialPanel()
  {
    TimeChanger.ResumeTime();
    MonoSingleton<GameController>.Instance.InteractablesManager.enabled = true;
    MonoSingleton<Touchscreen>.Instance.disableCameraTutorialMenu(this.movingTime);
    MonoSingleton<RGBcontroller>.Instance.UpdateKeysLists();
    GameController.Crossair.m_CurrentCrosshair.SetActive(true);
    GameControllerSecond.RewiredInput.setPlayerMovementInput();
    GameControllerSecond.TargetManager.ShowAllTargets();
    if (this.camerToggler == null)
      this.camerToggler = GameController.LocalPlayer.GetComponent<CameraTypeToggler>();
    if ((bool) this.camerToggler)
      this.camerToggler.RefreshMouseLook();
    GameController.LocalPlayer.GetComponent<PlayerInputHandler>().IsDuringTutorialMenu = false;
  }

  /// <summary>
  /// Pauses the one-shot source and mutes the music and menu wind sources.
  /// </summary>
  private void MuteSound()
  {
    MonoSingleton<SoundManager>.Instance._asOneShoot.Pause();
    MonoSingleton<SoundManager>.Instance.musicAudio.mute = true;
    MonoSingleton<SoundManager>.Instance.menuWindAudio.mute = true;
  }

  /// <summary>
  /// Waits two frames, then ends interaction with the object the player was aiming at, if it is
  /// interactable, and clears the stored raycast data.
  /// </summary>
  private IEnumerator ResetRaycastDataEnumerator()
  {
    yield return null;
    yield return null;
    RaycastData raycastData = GameController.LocalPlayer.RaycastData.Get();
    if ((bool) raycastData)
    {
      if (raycastData.ObjectIsInteractable)
        raycastData.InteractableObject.OnRaycastEnd(GameController.LocalPlayer);
      GameController.LocalPlayer.RaycastData.Set(null);
    }
  }

  /// <summary>
  /// The first call after Show, while canChange is false, turns off a lit flashlight and records
  /// that in Touchscreen. It also pauses time, hides the crouch mask, raises the Show event and
  /// sets canChange, which allows Hide. Later calls only pause time.
  /// </summary>
  public void PlayerLookAtPiboy()
  {
    if (!this.opened)
      return;
    if (this.canChange)
    {
      TimeChanger.PauseTime();
    }
    else
    {
      if (MonoSingleton<PlayerAndSuitParams>.Instance.flashLightEnabled())
      {
        MonoSingleton<Touchscreen>.Instance.lastFlashlightState = true;
        MonoSingleton<PlayerAndSuitParams>.Instance.forceToogleFlashlight();
      }
      TimeChanger.PauseTime();
      if (this.crouchMask.gameObject.activeSelf)
        this.crouchMask.gameObject.SetActive(false);
      MonoSingleton<GameEvents>.Instance.CallOnPipboyRaised(PipboyRaiseState.Show.ToString());
      this.canChange = true;
    }
  }

  /// <summary>
  /// Cannot run while a transition is in progress, which also keeps the cancel input from
  /// interrupting a raise.
  /// </summary>
  public void Hide()
  {
    if (!this.canChange)
      return;
    GameControllerSecond.helmetGUI.HelmetAllViews.RefreshAllViewCanvases();
    if ((bool) MonoSingleton<GameControllerSecond>.Instance)
      MonoSingleton<GameControllerSecond>.Instance.InsideAreaController.ResetPlayerTriggerAreasCounter();
    UnityEngine.Debug.LogError("Closing pipboy stared");
    // Open item context menus are closed instantly, because the tablet canvas is about to be
    // deactivated.
    if (!GameController.controllerGUI.ItemContextMenu.Window.WindowFullyClosed())
      GameController.controllerGUI.ItemContextMenu.Window.InstantClose();
    if (!GameController.controllerGUI.ItemContextCounterMenu.Window.WindowFullyClosed())
      GameController.controllerGUI.ItemContextCounterMenu.Window.InstantClose();
    MonoSingleton<GameController>.Instance.InteractablesManager.enabled = true;
    this.pipboyTransform.DOKill();
    this.pipboyTransform.DOLocalRotate(this.normalPos.localRotation.eulerAngles, this.movingTime);
    this.pipboyTransform.DOLocalMove(this.normalPos.localPosition, this.movingTime);
    if (MonoSingleton<ChangeSuitSystem>.Instance.SuitProfile == SuitProfile.X15 || MonoSingleton<ChangeSuitSystem>.Instance.SuitProfile == SuitProfile.Heavy)
      this.skinnedMeshRenderer.SetBlendShapeWeight(this.skinnedMeshRenderer.sharedMesh.GetBlendShapeIndex(shapeKeyRotation), 0.0f);
    TimeChanger.ResumeTime();
    // Stays false until the Refresh coroutine releases it, so Show cannot restart during the
    // lowering.
    this.canChange = false;
    PlayerInputHandler.restoreDelegate();
    PlayerInputHandler.OnCancel -= new PlayerInputHandler.InputEvents(this.Hide);
    GameControllerSecond.InvokePipboyClose();
    UnityEngine.Debug.LogError("Closing pipboy in progress");
    this.canvas.SetActive(false);
    MonoSingleton<Touchscreen>.Instance.disableCamera(this.movingTime);
    this.actor.SetBool(Keys.PlayerAnimatorKeys.PIPBOY_LOOK_START, false);
    bool playerHasHelmet = MonoSingleton<GameControllerSecond>.Instance.PlayerHasHelmet;
    this.SetInterfaceVisible(true);
    if (HotbarVisible.GetVisible())
      HotbarVisible.SetVisible(false);
    MonoSingleton<RGBcontroller>.Instance.UpdateKeysLists();
    GameController.Crossair.m_CurrentCrosshair.SetActive(true);
    UnityEngine.Debug.LogError("Closing pipboy almost ended");
    // Refresh raises the Hide event now and sets canChange again after movingTime plus 0.2 s.
    this.StartCoroutine(this.Refresh(PipboyRaiseState.Hide.ToString()));
    GameControllerSecond.TargetManager.ShowAllTargets();
    // Called by name after the tablet tween's duration, to finish the cleanup once the tablet is
    // down.
    this.Invoke("makeSure", this.movingTime);
    if ((bool) this.camerToggler)
      this.camerToggler.RefreshMouseLook();
    MonoSingleton<PlayerDayCycle>.Instance.dustMaskStartPlayerTouchscreenHide(this.movingTime);
    this.PipboyChangePanelGroup.DisableLastGroupCheckIsRemote();
    // Cleared last, so PlayerLookAtPiboy calls made during Hide still see the tablet as open.
    this.opened = false;
    MonoSingleton<GameControllerSecond>.Instance.PlayerRemoteRangeObjectsIdGenerated = false;
    UnityEngine.Debug.LogError("Closing pipboy ended");
  }

  /// <summary>
  /// Null entries in the fade list are skipped.
  /// </summary>
  private void SetInterfaceVisible(bool visible)
  {
    foreach (CanvasFade canvasFade in this._canvasFade)
    {
      if (canvasFade != null)
        canvasFade.ChangeFade(visible);
    }
  }

  /// <summary>
  /// Raises the music volume by 0.4 per second until it reaches 1; starting from 0, this takes
  /// about 2.5 s.
  /// </summary>
  private IEnumerator SoundFadeIn()
  {
    while ((double) MonoSingleton<SoundManager>.Instance.musicAudio.volume < 1.0)
    {
      MonoSingleton<SoundManager>.Instance.musicAudio.volume += 0.2f * Time.deltaTime * 2f;
      yield return null;
    }
  }

  /// <summary>
  /// With the default movingTime of 0.6, the wait is 0.8 s, which keeps canChange false until after
  /// the tablet tween has ended.
  /// </summary>
  private IEnumerator Refresh(string action)
  {
    MonoSingleton<GameEvents>.Instance.CallOnPipboyRaised(action);
    yield return new WaitForSeconds(this.movingTime + 0.2f);
    this.canChange = true;
  }

  /// <summary>
  /// Public and called by name from Hide. Unless the player is lying or sitting, it reparents the
  /// main camera to forcePos with zero local offset and rotation. It raises OnPipboyHide last,
  /// after the camera and dust-mask state are restored.
  /// </summary>
  public void makeSure()
  {
    foreach (GameObject gameObject in this.tabletModel)
      gameObject.layer = Values.LayerValue.DEFAULT;
    GameController.WorldCamera.GetComponent<WorldCamera>().SetUICameraDeepth(0);
    this.toolCamera.clearFlags = CameraClearFlags.Depth;
    if (this.forcePos != null && !GameController.LocalPlayer.Lie.Active && !GameController.LocalPlayer.Sit.Active && !GameController.LocalPlayer.SitIdle.Active)
    {
      Camera.main.transform.SetParent(this.forcePos);
      Camera.main.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
      Camera.main.transform.localRotation = UnityEngine.Quaternion.Euler(UnityEngine.Vector3.zero);
    }
    GameControllerSecond.TimerPanel.DisablePanel();
    MonoSingleton<PlayerDayCycle>.Instance.dustMaskStopPlayerTouchscreen();
    MonoSingleton<PlayerDayCycle>.Instance.dustMaskFPP();
    this.OnPipboyHide?.Invoke();
  }

  /// <summary>
  /// Cancels a pending makeSure if the object is disabled during the hide delay.
  /// </summary>
  private void OnDisable() => this.CancelInvoke();

  private void OnDestroy() => PlayerInputHandler.OnCancel -= new PlayerInputHandler.InputEvents(this.Hide);

  /// <summary>
  /// Picks the breakpoint whose ratio matches the screen exactly, or otherwise the nearest one. For
  /// example, 1920x1080 gives 1.78; with entries 1.33, 1.6 and 1.78, the loop stops at 1.78. At
  /// 1.77, the difference of 0.01 wins. On ties the earlier entry is kept, because the comparison
  /// is strict.
  /// </summary>
  public void ChangingCameraPosRotForTouchScreen()
  {
    // Rounded to two decimals so that authored ratios such as 1.78 can match exactly.
    float aspectRatio = (float) Math.Round((double) (Screen.width / (float) Screen.height), 2);
    // The starting gap of 10 lets any realistic ratio replace it on the first entry.
    float smallestDifference = 10f;
    PlayerTouchscreen.ResolutionBreakPoints closestBreakPoint = null;
    foreach (PlayerTouchscreen.ResolutionBreakPoints breakPoint in this.resolutions)
    {
      if ((double) aspectRatio == breakPoint.screenAspectRatio)
      {
        closestBreakPoint = breakPoint;
        break;
      }
      float difference = Mathf.Abs(aspectRatio - breakPoint.screenAspectRatio);
      if ((double) difference < (double) smallestDifference)
      {
        smallestDifference = difference;
        closestBreakPoint = breakPoint;
      }
    }
    this.touchscreenTransition = closestBreakPoint.newCameraPos;
    this.touchscreenAngles = closestBreakPoint.newCameraRot;
  }

  /// <summary>
  /// One authored aspect ratio with the camera offset and angles that Touchscreen should use for
  /// it.
  /// </summary>
  [Serializable]
  private class ResolutionBreakPoints
  {
    public float screenAspectRatio;
    [SerializeField]
    public Vector3 newCameraPos;
    [SerializeField]
    public Vector3 newCameraRot;
  }
}
