/*
 * Holds one update's worth of general input state (camera look, interaction, menus, saves) in
 * public fields that other code reads directly, all taken from a Rewired Player. OnStart stores
 * the Player, UpdateKeys overwrites every field from it, and ResetVariables returns every field to
 * false or zero. OnStart has to run before UpdateKeys, because UpdateKeys dereferences PlayerInput
 * without a null check.
 */
using Rewired;
using UltimateSurvival;

[System.Serializable]
public class InputVariableDefault : IInputVariable
{
	public bool quickSaveDown;
	public bool quickLoadDown;
	public float mouseScroll;
	public bool cancelDown;
	public bool interactDown;
	public bool interact;
	public bool interactUp;
	public bool alternativeInteractDown;
	public bool alternativeInteract;
	public bool alternativeInteractUp;
	public float lookHorizontal;
	public float lookVertical;
	public bool changeCameraDown;
	public bool feedbackManagerDown;
	public bool special;
	public bool reset;
	public bool controls;
	public bool controlsHold;
	public bool doubleClick;
	public bool help;
	public bool anyButtonDown;
	public bool mapDown;
	public bool inventoryDown;
	public bool buildingsDown;
	public bool knowledgeDown;
	public bool techTreeDown;
	public bool pauseMenuDown;
    public bool nightVisionDown;

	/// <summary>
	/// Assigned only through OnStart and null until then.
	/// </summary>
	public Player PlayerInput { get; set; }

	public void OnStart(Player sendPlayerInput)
    {
		PlayerInput = sendPlayerInput;
	}

	/// <summary>
	/// Every field is overwritten on each call, so nothing carries over between calls. The Down and
	/// Up flags are true only on the update in which Rewired reports the press or release.
	/// </summary>
	public void UpdateKeys()
    {
		anyButtonDown = PlayerInput.GetAnyButtonDown();
		// GetAxisRaw skips the smoothing and sensitivity that Rewired applies in GetAxis, so each
		// scroll notch arrives unfiltered.
		mouseScroll = PlayerInput.GetAxisRaw("Mouse ScrollWheel");
		// Look axes are amplified by a quarter, so an axis value of 0.8 becomes 1.0.
		lookHorizontal = PlayerInput.GetAxis("LookHorizontal") * 1.25f;
		lookVertical = PlayerInput.GetAxis("LookVertical") * 1.25f;

		// Uses the same Interact action, so a double press also sets interactDown on that update.
		doubleClick = PlayerInput.GetButtonDoublePressDown("Interact");

		// Interact
		interactDown = PlayerInput.GetButtonDown("Interact");
		interact = PlayerInput.GetButton("Interact");
		interactUp = PlayerInput.GetButtonUp("Interact");

		// Alternative Interact
		alternativeInteractDown = PlayerInput.GetButtonDown("AlternativeInteract");
		alternativeInteract = PlayerInput.GetButton("AlternativeInteract");
		alternativeInteractUp = PlayerInput.GetButtonUp("AlternativeInteract");

		cancelDown = PlayerInput.GetButtonDown("Cancel");
		changeCameraDown = PlayerInput.GetButtonDown("Change Camera");
		quickSaveDown = PlayerInput.GetButtonDown("Quick Save");
		quickLoadDown = PlayerInput.GetButtonDown("Quick Load");
		help = PlayerInput.GetButton("Help");
		special = PlayerInput.GetButton("Special");
		feedbackManagerDown = PlayerInput.GetButtonDown("FeedbackManager");
		reset = PlayerInput.GetButton("Reset");

		// Both flags read the same Controls action. The single-press call reports a tap and the
		// long-press call reports a hold, so one button serves two purposes.
		controls = PlayerInput.GetButtonSinglePressDown("Controls");
		controlsHold = PlayerInput.GetButtonLongPressDown("Controls");

		mapDown = PlayerInput.GetButtonDown("Map");
		inventoryDown = PlayerInput.GetButtonDown("Inventory");
		buildingsDown = PlayerInput.GetButtonDown("Buildings");
		knowledgeDown = PlayerInput.GetButtonDown("Knowledge");
		techTreeDown = PlayerInput.GetButtonDown("TechTree");
		pauseMenuDown = PlayerInput.GetButtonDown("PauseMenu");
        nightVisionDown = PlayerInput.GetButtonDown("NightVision");
	}

	/// <summary>
	/// Clears every field that UpdateKeys fills and leaves PlayerInput as it is.
	/// </summary>
	public void ResetVariables()
    {
		quickSaveDown = false;
		quickLoadDown = false;
        mouseScroll = 0;
        cancelDown = false;
		interactDown = false;
		interact = false;
		interactUp = false;
		alternativeInteractDown = false;
		alternativeInteract = false;
		alternativeInteractUp = false;
        lookHorizontal = 0;
        lookVertical = 0;
		changeCameraDown = false;
		feedbackManagerDown = false;
		special = false;
		reset = false;
		controls = false;
		controlsHold = false;
		doubleClick = false;
        help = false;
		anyButtonDown = false;
		mapDown = false;
		inventoryDown = false;
		buildingsDown = false;
		knowledgeDown = false;
		techTreeDown = false;
		pauseMenuDown = false;
        nightVisionDown = false;
    }
}
