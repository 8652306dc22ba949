/*
 * Collects player movement, object placement, hotbar and tool input from a Rewired Player into
 * public fields, following the same OnStart, UpdateKeys, ResetVariables order as the other input
 * holders. Most fields are plain values that UpdateKeys overwrites on each call. Sprint and
 * autoWalkDown are instead Value<bool> wrappers changed in place through Set. ResetVariables
 * replaces those two wrappers with new instances, so code still holding an old instance no longer
 * sees later Set calls.
 */
using Rewired;
using UltimateSurvival;

[System.Serializable]
public class InputVariablePlayerMovement : IInputVariable
{
    /// <summary>
    /// UpdateKeys updates this through Set, so the same instance keeps receiving values until
    /// ResetVariables swaps it out.
    /// </summary>
    public Value<bool> sprint = new Value<bool>(false);

    public float moveHorizontal;
	public float moveVertical;
	public bool crouchDown;
	public bool jumpDown;
	public float changeHeightObject;
	public float rotateObject;
	public bool tutorialsDown;
	public bool tabletDown;
	public bool konwledge;
	public bool flashlightDown;
	public bool freeCameraRotation;
	public bool toggleInteractablesOutline;
	public bool quickPickup;
	public Value<bool> autoWalkDown = new Value<bool>(false);
	public float plantsCrateHorizontal;
	public float plantsCrateVertical;
	public bool hotbar1Down;
	public bool hotbar2Down;
	public bool hotbar3Down;
	public bool hotbar4Down;
	public bool hotbar5Down;
	public bool hotbar6Down;
	public bool hotbarNext;
	public bool hotbarPrevious;
	public bool changeHelmetDown;
	public bool gamepadHotbar;

	public Player PlayerInput { get; set; }

	public void OnStart(Player sendPlayerInput)
    {
		PlayerInput = sendPlayerInput;
	}

	public void UpdateKeys()
	{
		moveHorizontal = PlayerInput.GetAxis("Move Horizontal");
		moveVertical = PlayerInput.GetAxis("Move Vertical");

		// Raw reads keep object rotation and height steps free of Rewired's axis smoothing.
		rotateObject = PlayerInput.GetAxisRaw("RotateObject");
		changeHeightObject = PlayerInput.GetAxisRaw("ChangeHeightObject");

		plantsCrateHorizontal = PlayerInput.GetAxisRaw("PlantsCrateHorizontal");
		plantsCrateVertical = PlayerInput.GetAxisRaw("PlantsCrateVertical");

		// The scroll wheel stands in for the vertical crate axis only when that axis reads exactly
		// zero. Any nonzero axis value takes precedence over scrolling.
		if (plantsCrateVertical == 0.0f)
			plantsCrateVertical = PlayerInput.GetAxisRaw("Mouse ScrollWheel");

		crouchDown = PlayerInput.GetButtonDown("Crouch");
		sprint.Set(PlayerInput.GetButton("Sprint"));
		jumpDown = PlayerInput.GetButtonDown("Jump");
		// Either of the two actions opens the tablet, so the keyed action and the touch-screen
		// action behave the same.
		tabletDown = PlayerInput.GetButtonDown("Tablet") || PlayerInput.GetButtonDown("TabletTouchScreen");
		flashlightDown = PlayerInput.GetButtonDown("Flashlight");
		tutorialsDown = PlayerInput.GetButtonDown("Tutorials");
		changeHelmetDown = PlayerInput.GetButtonDown("ChangeHelmet");
		freeCameraRotation = PlayerInput.GetButton("FreeCameraRotation");
		toggleInteractablesOutline = PlayerInput.GetButton("ToggleInteractablesOutline");
		quickPickup = PlayerInput.GetButton("QuickPickup");
		// True only on the update in which AutoWalk goes down, unlike sprint, which follows the
		// held state.
		autoWalkDown.Set(PlayerInput.GetButtonDown("AutoWalk"));
		hotbar1Down = PlayerInput.GetButtonDown("Hotbar1");
		hotbar2Down = PlayerInput.GetButtonDown("Hotbar2");
		hotbar3Down = PlayerInput.GetButtonDown("Hotbar3");
		hotbar4Down = PlayerInput.GetButtonDown("Hotbar4");
		hotbar5Down = PlayerInput.GetButtonDown("Hotbar5");
		hotbar6Down = PlayerInput.GetButtonDown("Hotbar6");
		hotbarNext = PlayerInput.GetButtonDown("HotbarNext");
		hotbarPrevious = PlayerInput.GetButtonDown("HotbarPrevious");
		gamepadHotbar = PlayerInput.GetButton("GamepadHotbar");
	}

	public void ResetVariables()
    {
		moveHorizontal = 0;
		moveVertical = 0;
		crouchDown = false;
		jumpDown = false;
		sprint = new Value<bool>(false);
        changeHeightObject = 0;
		rotateObject = 0;
		tutorialsDown = false;
		tabletDown = false;
		konwledge = false;
		flashlightDown = false;
		freeCameraRotation = false;
		toggleInteractablesOutline = false;
		quickPickup = false;
		autoWalkDown = new Value<bool>(false);
		plantsCrateHorizontal = 0.0f;
		plantsCrateVertical = 0.0f;
		hotbar1Down = false;
		hotbar2Down = false;
		hotbar3Down = false;
		hotbar4Down = false;
		hotbar5Down = false;
		hotbar6Down = false;
		hotbarNext = false;
		hotbarPrevious = false;
		changeHelmetDown = false;
		gamepadHotbar = false;
	}
}
