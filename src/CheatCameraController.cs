/*
 * Runs a developer-console free-fly camera. EnableCheatCamera moves this rig to the current main
 * camera's position and yaw, moves the MainCamera tag onto the cheat camera, and sets isActive so
 * that Update reads input every frame. DisableCheatCamera moves the tags back and relies on
 * prevMainCamera having been stored by an earlier enable. Update turns the root transform for yaw
 * and the child camera for pitch, and it moves along the ground plane, with Q and E for vertical
 * movement. All motion uses unscaled delta time, so flying still works after ChangeGameSpeed
 * changes Time.timeScale.
 */
using Evlemex.DevConsole;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvivalMod;

[Cheatable(true)]
public class CheatCameraController : MonoBehaviour
{
    [SerializeField]
    private Camera cheatCamera;

    private Camera prevMainCamera;

    private float movementSpeed = 4;
    private float xLookSpeed = 0.004f;
    private float yLookSpeed = 0.003f;

    private bool isActive;
    private float devMove = 1;
    private float devLook = 1;
    private float currentMovementSpeed;

    void Awake()
    {
        // Unparenting makes the later position and rotation writes world-space, so the rig no
        // longer follows whatever object it was placed under.
        transform.parent = null;
        cheatCamera.gameObject.SetActive(false);
    }

    void Update()
    {
		if (isActive)
		{
			// This is called on every active frame, so the player stays asleep for as long as the
			// camera flies.
			GameController.LocalPlayer.GetComponent<PlayerData>().SleepPlayer();
			Cursor.visible = false;

			// Yaw goes on the root and pitch goes on the child camera, so the movement directions
			// below, built only from the root's y angle, stay level.
			transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y + GameControllerSecond.RewiredInput.inputVarDefault.lookHorizontal * xLookSpeed * devLook*Time.unscaledDeltaTime, 0);

			cheatCamera.transform.localRotation = Quaternion.Euler(cheatCamera.transform.localEulerAngles.x - GameControllerSecond.RewiredInput.inputVarDefault.lookVertical * yLookSpeed * devLook*Time.unscaledDeltaTime, 0, 0);
			
			if (Input.GetKey(KeyCode.Minus) || Input.GetKey(KeyCode.KeypadMinus))
			{
				// Holding minus lowers the movement multiplier by 2 per real second, and plus
				// raises it at the same rate.
				devMove -= Time.unscaledDeltaTime*2;
			}
			
			if (Input.GetKey(KeyCode.Plus) || Input.GetKey(KeyCode.KeypadPlus) || Input.GetKey(KeyCode.Equals))
			{
				devMove += Time.unscaledDeltaTime*2;
			}

			Vector3 targetDirection = Vector3.zero;

			if (Input.GetKey(KeyCode.Q))
			{
				targetDirection += Vector3.down;
			}
			if (Input.GetKey(KeyCode.E))
			{
				targetDirection += Vector3.up;
			}
			if (Input.GetKey(KeyCode.W))
			{
				// Only the root's yaw is used here, so W moves horizontally no matter how far the
				// camera is pitched.
				targetDirection += Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0) * Vector3.forward;
			}
			if (Input.GetKey(KeyCode.A))
			{
				targetDirection += Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0) * Vector3.left;
			}
			if (Input.GetKey(KeyCode.S))
			{
				targetDirection += Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0) * Vector3.back;
			}
			if (Input.GetKey(KeyCode.D))
			{
				targetDirection += Quaternion.Euler(0, transform.rotation.eulerAngles.y, 0) * Vector3.right;
			}

			// With no key held, speed decays toward 0 at factor 2*dt; at 60 fps each frame keeps
			// about 96.7% of the speed. With keys held, speed eases toward movementSpeed*devMove
			// at half that rate.
			if (targetDirection == Vector3.zero)
			{
				currentMovementSpeed = Mathf.Lerp(currentMovementSpeed, 0, 2 * Time.unscaledDeltaTime);
			}
			else
			{
				currentMovementSpeed = Mathf.Lerp(currentMovementSpeed, movementSpeed * devMove, 1 * Time.unscaledDeltaTime);
			}

			// Normalizing keeps combined keys such as W+D+E at the same speed as a single key.
			transform.position += targetDirection.normalized * currentMovementSpeed * Time.unscaledDeltaTime;
		}
	}
    
    [Cheat("Detach the camera from Player's head and fly around", "Debug", "how fast does the camera move", "how fast does the camera rotate")]
    private void EnableCheatCamera(float movementSensitivity, float lookSensitivity)
    {
		isActive = true;
		cheatCamera.gameObject.SetActive(true);

        // The main camera is stored only when it isn't already the cheat camera, so enabling twice
        // in a row keeps the player's camera reference.
        if(Camera.main != cheatCamera) {
            prevMainCamera = Camera.main;
        }

		// Moving the tag makes Camera.main resolve to the cheat camera for any code that looks it
		// up.
		prevMainCamera.tag = "Untagged";
		cheatCamera.tag = "MainCamera";

		transform.position = prevMainCamera.transform.position;
        transform.rotation = Quaternion.Euler(0, prevMainCamera.transform.rotation.eulerAngles.y, 0);

        // Pitch starts level; the yaw copied at 105 sits on the root.
        cheatCamera.transform.localRotation = Quaternion.Euler(0, 0, 0);

        devLook = lookSensitivity;
        devMove = movementSensitivity;
    }

	[Cheat("Return the camera to Player's character", "Debug")]
	private void DisableCheatCamera()
    {
		isActive = false;
		cheatCamera.gameObject.SetActive(false);
		prevMainCamera.tag = "MainCamera";
		cheatCamera.tag = "Untagged";
	}

	[Cheat("Change the speed at which everything happens", "Debug", "the new speed of the game, 1 is normal")]
	private void ChangeGameSpeed(float timeScale)
	{
		// The requested time scale is clamped to the range 0.01 to 5.
		Time.timeScale = Mathf.Clamp(timeScale, 0.01f, 5f);
		// The fixed step is scaled with the time scale, so physics runs the same number of steps
		// per real second; for example, a timeScale of 0.5 gives 0.01 s.
		Time.fixedDeltaTime = 0.02f * Time.timeScale;
	}
}
