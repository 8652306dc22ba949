/*
 * Switches the local player between being on foot and being in a vehicle. disableThings hides the
 * actor object, turns off the character controller and the driven controller, shows the quad or
 * rover tip and takes the player out of the current room; enableThings reverses this, reactivating
 * the actor and its parent and running SetPlayerState, which after half a second re-enables
 * movement, unparents the player and raycasts upward to decide whether it is inside or outside.
 * The FromController pair only toggles the driven controller, and disableThingsFromController
 * subscribes enableThingsFromController to PlayerInputHandler.OnCancel so a cancel ends the ride.
 * Each handler removes itself from OnCancel when it runs, and both are removed on destroy.
 */
using System.Collections;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvivalMod;
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.Player;
using Evlemex.OccupyMars.Boot.Localisation;

public class ChangeWhenUsingVehicles : MonoBehaviour
{
	public BaseVehicleEnabler CurrentVehicleEnabler { get; set; }
	public Vector3 quadPivotOffset = new Vector3(0, 1f, -2f);  // Default pivot offset
	public Vector3 quadCamOffset = new Vector3(0, 1f, -2f);  // Default camera offset

	public Vector3 roverPivotOffset = new(0, 3, -2);  // Default pivot offset
	public Vector3 roverCamOffset = new(0, 2, -2);  // Default camera offset

	public RoverEnabler rovEnab;

	public GameObject actorObj;
	public CharacterController characterCtrl;
	public CCDrivenController ccDriven;

	public OccupyVelhicleType VelhicleType;

	/// <summary>
	/// The running SetPlayerState coroutine, or null when none runs; it stops a second exit from
	/// starting another restore.
	/// </summary>
	private Coroutine _playerState;

	public void UnassingOnCancel()
    {
		PlayerInputHandler.OnCancel -= enableThings;

    }

    public void enableThings()
	{
		actorObj.SetActive(true);
		if (_playerState == null)
		{
			_playerState = StartCoroutine(SetPlayerState());
		}
		actorObj.transform.parent.gameObject.SetActive(true);

		MovmentInfo.Instance.SetProperTip(InfoTyme.MOVEMENT);

		PlayerInputHandler.OnCancel -= enableThings;
	}

	public void enableThingsFromController()
	{
		// Only the driven controller comes back, after 0.5 seconds; the character controller is
		// left alone because disableThingsFromController never turned it off.
		Invoke("OnOneSecFromController", 0.5f);

		MovmentInfo.Instance.SetProperTip(InfoTyme.MOVEMENT);
		PlayerInputHandler.OnCancel -= enableThingsFromController;
	}

    private void OnDestroy()
    {
		PlayerInputHandler.OnCancel -= enableThings;
		PlayerInputHandler.OnCancel -= enableThingsFromController;
	}

    private IEnumerator SetPlayerState()
	{
		// Raycasting and Rewired input stay off for the whole restore and are turned back on at
		// its end.
		MonoSingleton<GameControllerSecond>.Instance.RaycastManager.enabled = false;
		GameControllerSecond.RewiredInput.enabled = false;

		yield return new WaitForSeconds(0.5f);

		characterCtrl.enabled = true;
		ccDriven.enabled = true;
		GameController.LocalPlayer.GetComponentInChildren<MouseLook>(true).limitX = false;

		// Detaching from the parent frees the player from the vehicle's transform before the room
		// check.
		GameController.LocalPlayer.transform.parent = null;

		GameController.LocalPlayer.GetComponent<CameraTypeToggler>().RefreshMouseLook();

		// Waits one physics step before the upward raycast below.
		yield return new WaitForFixedUpdate();

		PieceParameters pieceParameters;
		if (CheckRoomHasInsideState(out pieceParameters))
		{
			MonoSingleton<GameControllerSecond>.Instance.PlayerState1 = GameControllerSecond.PlayerState.Inside;
			// Only the first room of the hit piece is marked as holding the player.
			pieceParameters.RoomHandler.Rooms[0].setPlayerInside(pieceParameters);
			pieceParameters.CheckForDangerEffects(false, false, false);
		}
		else
		{
			MonoSingleton<GameControllerSecond>.Instance.PlayerState1 = GameControllerSecond.PlayerState.Outside;
		}

		_playerState = null;
		MonoSingleton<GameControllerSecond>.Instance.RaycastManager.enabled = true;
		GameControllerSecond.RewiredInput.enabled = true;
	}

	public void OnOneSecFromController()
	{
		ccDriven.enabled = true;
		GameController.LocalPlayer.GetComponent<CameraTypeToggler>().RefreshMouseLook();
	}

	public void disableThingsFromController(OccupyVelhicleType typ, BaseVehicleEnabler vehicleEnabler)
	{
		CurrentVehicleEnabler = vehicleEnabler;
		VelhicleType = typ;
		if (typ == OccupyVelhicleType.Quad || typ == OccupyVelhicleType.MarsTruck)
		{
			MovmentInfo.Instance.SetProperTip(InfoTyme.QUAD);
		}
		else
		{
			MovmentInfo.Instance.SetProperTip(InfoTyme.ROVER);
		}
		ccDriven.enabled = false;
		ccDriven.m_CurrentVelocity = new Vector3(0, 0, 0);
		PlayerInputHandler.OnCancel += enableThingsFromController;
	}

	public void disableThings(OccupyVelhicleType typ, BaseVehicleEnabler vehicleEnabler)
	{
		CurrentVehicleEnabler = vehicleEnabler;
		VelhicleType = typ;
		actorObj.SetActive(false);
		if (typ == OccupyVelhicleType.Quad || typ == OccupyVelhicleType.MarsTruck)
		{
			MovmentInfo.Instance.SetProperTip(InfoTyme.QUAD);
		}
		else
		{
			MovmentInfo.Instance.SetProperTip(InfoTyme.ROVER);
		}
		characterCtrl.enabled = false;
		ccDriven.enabled = false;

		if (MonoSingleton<GameControllerSecond>.Instance.BuildingRoomSelector.ActualRoomController.GetActualRoom() != null)
		{
			MonoSingleton<GameControllerSecond>.Instance.BuildingRoomSelector.ActualRoomController.GetActualRoom().setPlayerNotInside();
		}
	}

	public bool CheckRoomHasInsideState(out PieceParameters newPieceParameters)
	{
		// Casts up to 30 units straight up from the player against layer mask 256 (only layer 8),
		// ignoring triggers, into a shared buffer; the hit count is capped by that buffer's size.
		int hitCount = Physics.RaycastNonAlloc(GameController.LocalPlayer.transform.position, Vector3.up, GameControllerSecond.MemoryBuffer.RaycastHit, 30f, 256, QueryTriggerInteraction.Ignore);
		PieceParameters nearest = null;
		float nearestDistance = float.MaxValue;
		for (int i = 0; i < hitCount; i++)
		{
			newPieceParameters = GameControllerSecond.MemoryBuffer.RaycastHit[i].collider.GetComponentInParent<PieceParameters>();
			// RaycastNonAlloc hits are unordered, so the nearest qualifying piece is kept.
			if (newPieceParameters != null && newPieceParameters.RoomHandler.Rooms.Count > 0 && newPieceParameters.RoomHandler.Rooms[0] != null && newPieceParameters.RoomHandler.Rooms[0].HasInsideState && GameControllerSecond.MemoryBuffer.RaycastHit[i].distance < nearestDistance)
			{
				nearest = newPieceParameters;
				nearestDistance = GameControllerSecond.MemoryBuffer.RaycastHit[i].distance;
			}
		}
		// Example: qualifying hits at distances 12 and 5 leave the piece at 5; with no qualifying
		// hit, including zero hits, the out value is null and the result false.
		newPieceParameters = nearest;
		return nearest != null;
	}
}
