/*
 * Reads helicopter-drone flight controls from a Rewired Player into public fields. OnStart stores
 * the Player, UpdateKeys refreshes four axes and two press flags from it, and ResetVariables
 * zeroes them all.
 */
using Rewired;
using UltimateSurvival;

[System.Serializable]
public class InputVariableHelicopterDrone : IInputVariable
{ 
	public float tiltHorizontal;
	public float tiltVertical;
	public float rotate;
	public float enginePower;
	public bool land;
	public bool changeView;

	public Player PlayerInput { get; set; }

	public void OnStart(Player sendPlayerInput)
    {
		PlayerInput = sendPlayerInput;
	}

	public void UpdateKeys()
	{
		tiltHorizontal = PlayerInput.GetAxis("Tilt Horizontal HelicopterDrone");
		tiltVertical = PlayerInput.GetAxis("Tilt Vertical HelicopterDrone");
		rotate = PlayerInput.GetAxis("Rotate HelicopterDrone");
		enginePower = PlayerInput.GetAxis("Engine Power HelicopterDrone");
		// True only on the update the button goes down, so landing and view changes fire once per
		// press.
		land = PlayerInput.GetButtonDown("Land HelicopterDrone");
		changeView = PlayerInput.GetButtonDown("Change View HelicopterDrone");
	}

	public void ResetVariables()
    {
		tiltHorizontal = 0;
		tiltVertical = 0;
		rotate = 0;
		enginePower = 0;
		land = false;
		changeView = false;
	}
}
