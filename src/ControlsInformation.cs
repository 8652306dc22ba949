/*
 * Shows an on-screen hint panel of control bindings, built as TextMeshPro rich text. The left area
 * always lists the help, controls and feedback keys. The right area lists the bindings for one
 * context (movement, rover, crane, workbench or quad), chosen by RefreshControls and remembered so
 * it can be rebuilt with the same context. Both areas are rebuilt when the last-used controller
 * changes, and the right area is rebuilt when the control mapper closes or the pause menu closes.
 * Event subscriptions start 0.33 seconds after Start and are undone in OnDestroy. F3 slides the
 * right area out or back with DOTween, and a flag blocks a new slide until the current one
 * finishes.
 */
using System;
using System.Text;
using DG.Tweening;
using Evlemex.OccupyMars;
using Languages = Evlemex.OccupyMars.Languages;
using Rewired;
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Events;

public class ControlsInformation : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI rightArea;

	[SerializeField]
	private TextMeshProUGUI leftArea;

	/// <summary>
	/// Only read when sliding back in. Because isVisible starts true, the first F3 press always
	/// hides the panel and overwrites this with the current local x, so the serialized value is
	/// replaced before it is ever used.
	/// </summary>
	[SerializeField]
	private float visiblePositionX;

	/// <summary>
	/// Recomputed on every hide as visiblePositionX + 400, so the inspector value is never used for
	/// movement.
	/// </summary>
	[SerializeField]
	private float invisiblePositionX;

	/// <summary>
	/// Until RefreshControls is first called, this holds InfoTyme's default (zero) value, and
	/// event-driven refreshes render whatever the switch maps that value to.
	/// </summary>
	private InfoTyme currentShowingControls;

	/// <summary>
	/// Flipped only in OnAnimationFinish, so during a slide it still describes the state before the
	/// slide.
	/// </summary>
	private bool isVisible = true;

	/// <summary>
	/// Cleared when a slide starts and set again on completion, so F3 presses during the 0.7 second
	/// tween are ignored.
	/// </summary>
	private bool canChange = true;

	/// <summary>
	/// Shared by every text builder. Each one clears it first and converts it to a string before
	/// returning, so one builder's output cannot leak into the next as long as calls don't
	/// interleave.
	/// </summary>
	private StringBuilder stringBuilder = new StringBuilder();

	private void Start()
	{
		// The left area does not depend on any subscription, so it is filled immediately. The
		// right area stays unchanged until something calls RefreshControls.
		RefreshLeftSide();
		// Invoke looks the method up by its string name, so renaming InitializedEvents would
		// silently stop all subscriptions.
		Invoke("InitializedEvents", 0.33f);
	}

	private void InitializedEvents()
	{
		// Rebuilding after the mapper screen closes makes the hint show any keys the player
		// rebound there.
		MonoSingleton<GameControllerSecond>.Instance.ControlMapper.ScreenClosedEvent += OnControlsMapperClosed;
		PadDetector instance = PadDetector.Instance;
		// OnControllerLastUseChange is a UnityAction field rather than an event, so the handler is
		// added with Delegate.Combine; OnDestroy must remove it the same way.
		instance.OnControllerLastUseChange = (UnityAction<Controller>)Delegate.Combine(instance.OnControllerLastUseChange, new UnityAction<Controller>(OnControllerLastUseChange));
		MonoSingleton<GameControllerSecond>.Instance.PauseMenuManager.OnPauseMenuActivated += OnPauseMenuActivated;
		MonoSingleton<GameControllerSecond>.Instance.PauseMenuManager.OnPauseMenuDeactivated += OnPauseMenuDeactivated;
	}

	private void OnControllerLastUseChange(Controller controller)
	{
		// Both areas are rebuilt because GetKeyName may return different names for the newly used
		// controller. The stored context is reused so the right area keeps showing the same set of
		// actions.
		RefreshControls(currentShowingControls);
		RefreshLeftSide();
	}

	private void OnPauseMenuDeactivated()
	{
		// Rebuilds the right area before the object becomes active again, in case bindings changed
		// while paused.
		OnControlsMapperClosed();
		base.gameObject.SetActive(value: true);
	}

	private void OnPauseMenuActivated()
	{
		// Deactivating this game object also stops Update, so F3 does nothing while the pause menu
		// is open.
		base.gameObject.SetActive(value: false);
	}

	private void OnControlsMapperClosed()
	{
		RefreshControls(currentShowingControls);
	}

	/// <summary>
	/// Each of the three lines puts the colored key name first, then two spaces and the uppercased
	/// localized label. This is the reverse of the right-area layout, and there is no trailing
	/// newline.
	/// </summary>
	private void RefreshLeftSide()
	{
		stringBuilder.Clear();
		stringBuilder.Append("<color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.HELP));
		stringBuilder.Append("</color>  ");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionHelp).ToUpper());
		stringBuilder.Append("\n");
		stringBuilder.Append("<color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.CONTROLS));
		stringBuilder.Append("</color>  ");
		stringBuilder.Append(Language.Get(KeyTranslation.Controls).ToUpper());
		stringBuilder.Append("\n");
		stringBuilder.Append("<color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.FEEDBACK_MANAGER));
		stringBuilder.Append("</color>  ");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionFeedbackManager).ToUpper());
		leftArea.text = stringBuilder.ToString();
	}

	/// <summary>
	/// Maps the context to a builder and stores it for later refreshes. For example,
	/// RefreshControls(InfoTyme.ROVER) writes the rover list, and a later controller change
	/// re-renders that rover list. Any unlisted value falls through to the movement list, but that
	/// value is still stored, so later refreshes fall back to movement as well.
	/// </summary>
	public void RefreshControls(InfoTyme type)
	{
		switch (type)
		{
		case InfoTyme.MOVEMENT:
			rightArea.text = GetMovementControls();
			break;
		case InfoTyme.ROVER:
			rightArea.text = GetRoverControls();
			break;
		case InfoTyme.CRAIN:
			rightArea.text = GetCraneControls();
			break;
		case InfoTyme.WORKBENCH:
			rightArea.text = GetWorkbenchControls();
			break;
		case InfoTyme.QUAD:
			rightArea.text = GetQuadControls();
			break;
		default:
			rightArea.text = GetMovementControls();
			break;
		}
		currentShowingControls = type;
	}

	public void Update()
	{
		// The toggle key is read through Unity's legacy Input class with a hard-coded F3, not
		// through the rebindable Rewired actions used for the displayed keys.
		if (Input.GetKeyDown(KeyCode.F3) && canChange)
		{
			ChangeVisible();
		}
	}

	/// <summary>
	/// Only the right area moves; the left area stays in place. Both branches run the same 0.7
	/// second tween and report to OnAnimationFinish, which is what re-enables toggling.
	/// </summary>
	private void ChangeVisible()
	{
		canChange = false;
		if (!isVisible)
		{
			// Slides back to the x captured when the panel was last hidden.
			rightArea.transform.DOLocalMoveX(visiblePositionX, 0.7f).OnComplete(OnAnimationFinish).SetEase(Ease.OutExpo);
			return;
		}
		// Captures the current x so showing returns exactly here. For example, a panel at x = 600
		// slides to 1000 and later comes back to 600.
		visiblePositionX = rightArea.transform.localPosition.x;
		invisiblePositionX = visiblePositionX + 400f;
		rightArea.transform.DOLocalMoveX(invisiblePositionX, 0.7f).OnComplete(OnAnimationFinish).SetEase(Ease.InOutExpo);
	}

	private void OnAnimationFinish()
	{
		// The state flips only once the tween completes, so a show cannot start from a
		// half-finished hide.
		isVisible = !isVisible;
		canChange = true;
	}

	/// <summary>
	/// Each entry is the uppercased localized label, a space, then the bound key name in the accent
	/// color, followed by a newline. The last entry also ends with a newline.
	/// </summary>
	private string GetMovementControls()
	{
		stringBuilder.Clear();
		stringBuilder.Append(Language.Get(KeyTranslation.ActionChangeCamera).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.CHANGE_CAMERA));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionCancel).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.CANCEL));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionFlashlight).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.FLASHLIGHT));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionTablet).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.TABLET));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionAutoWalk).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.AUTO_WALK));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionNightVision).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.NIGHT_VISION));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionSprint).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.SPRINT));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionJump).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.JUMP));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionCrouch).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.CROUCH));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.Scan).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.TOGGLE_INTERACTABLE_OUTLINE));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.Use).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.INTERACT));
		stringBuilder.Append("</color>\n");
		return stringBuilder.ToString();
	}

	/// <summary>
	/// The Exit label is paired with the CANCEL binding, the same key the movement list labels as
	/// cancel.
	/// </summary>
	private string GetQuadControls()
	{
		stringBuilder.Clear();
		stringBuilder.Append(Language.Get(KeyTranslation.ActionChangeCamera).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.CHANGE_CAMERA));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionRoverCruiseControl).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.CRUISE_CONTROL));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionQuadJet).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.QUAD_JET));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.Exit).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.CANCEL));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionReset).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.RESET));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionNightVision).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.NIGHT_VISION));
		stringBuilder.Append("</color>\n");
		return stringBuilder.ToString();
	}

	/// <summary>
	/// This list and the quad list share the cruise control, exit, reset and night vision entries.
	/// </summary>
	private string GetRoverControls()
	{
		stringBuilder.Clear();
		stringBuilder.Append(Language.Get(KeyTranslation.ActionChangeToCrain).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.CHANGE_TO_CRAINE));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionChangeCamera).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.CHANGE_CAMERA));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionConnectSemiTrailer).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.CONNECT_SEMITRAILER));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionRoverCruiseControl).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.CRUISE_CONTROL));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.Exit).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.CANCEL));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionReset).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.RESET));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionRadar).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.RADAR));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionNightVision).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.NIGHT_VISION));
		stringBuilder.Append("</color>\n");
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Unlike the other lists, some entries combine several key names inside one colored span.
	/// </summary>
	private string GetCraneControls()
	{
		stringBuilder.Clear();
		// The extend-arm entry shows the size modifier and horizontal keys separated by a space,
		// then the mouse alternative.
		stringBuilder.Append(Language.Get(KeyTranslation.ExtendArm).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.CRAIN_SIZE_MODIFIER));
		stringBuilder.Append(" ");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.CRAIN_HORIZONTAL));
		// This literal is not passed through Language.Get, so it stays in English whatever
		// language is selected.
		stringBuilder.Append(" or ");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.MOUSE_SIZE_CRANE));
		stringBuilder.Append("</color> \n");
		stringBuilder.Append(Language.Get(KeyTranslation.ArmAngle).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.CRAIN_SIZE_MODIFIER));
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.CRAIN_VERTICAL));
		stringBuilder.Append("</color> \n");
		stringBuilder.Append(Language.Get(KeyTranslation.UnlockCamera).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.MOUSE_CAMERA_MODE_OFF));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.LockCamera).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.MOUSE_CAMERA_MODE_ON));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionAutomaticGrab).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.CRAIN_AUTOMATIC_GRAB));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionChangeCamera).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.CHANGE_CAMERA));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionChangeToDrive).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.CRAIN_CHANGE_TO_DRIVE));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.Grab).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		// Grab is shown with the mouse interact binding rather than a crane-specific action.
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.MOUSE_INTERACT));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.Exit).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.CANCEL));
		stringBuilder.Append("</color>\n");
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Rotating the board is shown with only the horizontal rotate binding.
	/// </summary>
	private string GetWorkbenchControls()
	{
		stringBuilder.Clear();
		stringBuilder.Append(Language.Get(KeyTranslation.ActionPrecisionTool).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.WORKBENCH_PRECISION_TOOL));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionWorkbenchStartRotateBoard).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.WORKBENCH_START_ROTATE_BOARD));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionWorkbenchRotateBoard).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.WORKBENCH_ROTATE_BOARD_HORIZONTAL));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.ActionWorkbenchScroll).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.WORKBENCH_SCROLL));
		stringBuilder.Append("</color>\n");
		stringBuilder.Append(Language.Get(KeyTranslation.MonitorMode).ToUpper());
		stringBuilder.Append(" <color=#42a1f5>");
		stringBuilder.Append(Languages.ControlsKeys.GetKeyName(ControlsData.WORKBENCH_CHANGE_MONITOR_PROFILE));
		stringBuilder.Append("</color>\n");
		return stringBuilder.ToString();
	}

	private void OnDestroy()
	{
		// The implicit bool conversion of Unity objects is false for destroyed objects as well as
		// null, so teardown order cannot cause a call on a destroyed controller.
		if ((bool)MonoSingleton<GameControllerSecond>.Instance && (bool)MonoSingleton<GameControllerSecond>.Instance.ControlMapper)
		{
			MonoSingleton<GameControllerSecond>.Instance.ControlMapper.ScreenClosedEvent -= OnControlsMapperClosed;
		}
		if ((bool)PadDetector.Instance)
		{
			PadDetector instance = PadDetector.Instance;
			// Delegate.Remove works with a new delegate instance because delegate equality
			// compares the target object and the method.
			instance.OnControllerLastUseChange = (UnityAction<Controller>)Delegate.Remove(instance.OnControllerLastUseChange, new UnityAction<Controller>(OnControllerLastUseChange));
		}
		// Pause-menu handlers are left attached while a scene is unloading.
		if (!DataManager.Instance.DuringSceneUnloading && (bool)MonoSingleton<GameControllerSecond>.Instance.PauseMenuManager)
		{
			MonoSingleton<GameControllerSecond>.Instance.PauseMenuManager.OnPauseMenuActivated -= OnPauseMenuActivated;
			MonoSingleton<GameControllerSecond>.Instance.PauseMenuManager.OnPauseMenuDeactivated -= OnPauseMenuDeactivated;
		}
	}

	/// <summary>
	/// Only the two text objects are switched on or off; this component's own game object stays
	/// active, unlike in the pause-menu handlers.
	/// </summary>
	public void Toggle(bool value)
	{
		leftArea.gameObject.SetActive(value);
		rightArea.gameObject.SetActive(value);
	}
}
