/*
 * Runs a drivable rover and its hitched trailer. It handles getting into and out of the seat,
 * switches both rigidbodies between a parked kinematic state and a physics state for driving, and
 * restores saved rover data. It also spawns, repairs and destroys the rover, and each frame it
 * drains the battery and adjusts the trailer joint. Start picks a load path and subscribes
 * handlers to DataManager events; those handlers call Load to fill fromES2 and then wake, park or
 * rebuild the vehicle. Entry goes OnInteract, then OnInteractWithoutCondition, then startUseBase,
 * and exit goes disableRover, then Disable, then disableRoverBase. The flags isInside, candrive
 * and interactable are shared across these paths and gate them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security;
using PELLANOR.VehiclePhysics2;
using PELLANOR.VehiclePhysics2.Modules;
using PELLANOR.VehiclePhysics2.Modules.Trailer;
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.CircuitBoardController;
using Evlemex.OccupyMars.Controllers.Devices.Usable;
using Evlemex.OccupyMars.DisasterSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.Cameras;
using Evlemex.OccupyMars.Explosions;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.Traps;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvival.SaveLoadSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Profiling;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Cameras;
using UnityStandardAssets.Utility;
using UnityStandardAssets.Vehicles.Car;
using UnityStandardAssets.Vehicles.Vehicle;
using Random = UnityEngine.Random;
using Evlemex.OccupyMars.Utils.Keys;

/// <summary>
/// Supplies the Spotty support methods near the end of the class. vehicleController, isInside,
/// interactable, trashAfterDestroy and drivenFrom are not declared here but are used throughout.
/// </summary>
public class RoverEnabler : BaseVehicleEnabler, IVehicleEnablerSpottySupport
{
	/// <summary>
	/// Signature for OnRoverEnter, which carries no arguments.
	/// </summary>
	public delegate void OnRover();

	public PowerHubManager powerHubManager;

	/// <summary>
	/// The trailer's own VehicleController. CurrentTrailer reads the Trailer component from its
	/// GameObject, and spawning and repair move it together with the rover.
	/// </summary>
	public VehicleController trailer;

	/// <summary>
	/// Invoked when the player takes the seat, from both startUseBase and interactRoverFromLoad.
	/// </summary>
	public UnityEvent OnClick;

	/// <summary>
	/// Invoked by Disable after disableRoverBase has run and before the player is moved out of the
	/// rover.
	/// </summary>
	public UnityEvent OnDisable;

	public CrainManipulation Crain;
	/// <summary>
	/// Objects switched on while the player is seated and switched off again in Disable.
	/// </summary>
	public GameObject[] ToControll;

	[SerializeField]
	private List<Collider> deactivateCollidersDuringDrive = new List<Collider>();

	/// <summary>
	/// Start refills this list from every child collider, inactive ones included, so
	/// OnBoardInitialized toggles all of them together.
	/// </summary>
	public List<Collider> activateCollider = new List<Collider>();

	public RoverBatteryController batteryController;

	public RoverDoor roverDoor;

	public GameObject RoverChair;
	/// <summary>
	/// Chair local position captured in Start. Every exit path puts the chair back here.
	/// </summary>
	private Vector3 roverChairBasePos;
	/// <summary>
	/// Seated chair position, 0.25 units above the base position.
	/// </summary>
	private Vector3 roverChairSitPosition;

	public Bed roverBed;

	/// <summary>
	/// True only when the rover can be entered. Entering sets it to false, WihoutItBug sets it back
	/// to true about 0.6 s after an exit, and PrepareForCampaigne clears it while the player is
	/// outside.
	/// </summary>
	private bool candrive = true;

	public Transform playerGetOut;

	private TrailerHitchModule trailerModule;

	public GameObject placeForPlayer;

	public GameObject roverStatus;

	public Transform centerStatusPosition;

	/// <summary>
	/// MouseLook target that was active before entering. Disable restores it.
	/// </summary>
	private Transform transformToKeepMouseLookOriginal;
	public Transform transformToKeepMouseLook;

	public Vector3 positionCameraRover;
	/// <summary>
	/// FPP camera local position saved on entry and restored in Disable.
	/// </summary>
	private Vector3 positionCameraOriginal;

	public bool _isRobotIn;

	public Transform cameraParent;
	/// <summary>
	/// FPP camera parent saved on entry and restored in Disable before the local position is
	/// reapplied.
	/// </summary>
	private Transform cameraParentOriginal;

	public GameObject actorHead;
	/// <summary>
	/// False while a WaitUntilGrounded coroutine is running. disableRover checks it so it never
	/// starts a second wait.
	/// </summary>
	public bool isGrounded1 = true;

	[SerializeField]
	private List<GameObject> helmet = new List<GameObject>();

	public GameObject idleColliders;
	public GameObject driveColliders;

	public RoverFallDamage RFallDamage;

	public GameObject[] normalTrash;

	public SpottyAI Spotty { get; set; }

	public UltimateSurvival.Building.Door RoverDoor
	{
		get
		{
			return roverDoor;
		}
	}

	public RoverBoardController boardController;

	public GameObject MainPanel;
	public GameObject MainPanelSmallTopScreens;
	public GameObject RightPanel;

	[SerializeField]
	private CarryRigidbodies carryRigidbodies;
	/// <summary>
	/// Handle of the running DisableFreeFall coroutine. FreeFall stops it before starting a new
	/// one, so only one wait is active at a time.
	/// </summary>
	private Coroutine disableFreeFallCor;

	[SerializeField]
	private int distanceToEnablePhysic = 100;

	/// <summary>
	/// Set by PrepareForCampaigne and cleared by UnlockDrive. While it is true, startUseBase leaves
	/// the rigidbodies parked and does not wake the trailer.
	/// </summary>
	private bool isPreparedForCampaigne = false;

	/// <summary>
	/// Angular velocity cap that Dis restores on both rigidbodies after
	/// SpawnRoverDefaultTrailerPosition sets it to zero.
	/// </summary>
	private int defaultAngularVelocity = 8;

	/// <summary>
	/// Looks up the vehicle's Rigidbody on first use and caches it in _parentRigidbody.
	/// </summary>
	private Rigidbody VehicleRigidbody
	{
		get
		{
			if (_parentRigidbody == null)
			{
				_parentRigidbody = vehicleController.GetComponent<Rigidbody>();
			}

			return _parentRigidbody;
		}
	}

	public GameObject tyl;
	/// <summary>
	/// The trailer's ConfigurableJoint, found lazily by LockTrailer. Its angular Y limit is what
	/// gets narrowed or widened.
	/// </summary>
	private ConfigurableJoint tyljoint;
	/// <summary>
	/// Working copy of the joint limit. ChangeJointRange edits this copy and writes it back to the
	/// joint on each step.
	/// </summary>
	private SoftJointLimit softJlimit;
	/// <summary>
	/// True while the rover is reversing, so LockTrailer narrows the trailer joint only once per
	/// change of direction.
	/// </summary>
	public bool locked;
	/// <summary>
	/// Battery amount drained in the current frame, computed by UseEnergy.
	/// </summary>
	private float valueToChange;

	/// <summary>
	/// Pending ChangeIsKinematicEnumerator. A later ChangeIsKinematic call stops it, so the most
	/// recent request wins.
	/// </summary>
	private Coroutine changeIsKinematicCor;

	/// <summary>
	/// When false, LockTrailer still tracks reversing but leaves the joint limit and steer angle
	/// alone.
	/// </summary>
	public bool lockTrailerSteering = true;
	/// <summary>
	/// Rover save data after Load has upgraded it to the newest data class.
	/// </summary>
	private RoverDataES2_V20 fromES2;
	/// <summary>
	/// Joint limit restored when driving forward. LockTrailer replaces this default with the
	/// joint's own angular Y limit the first time it finds the joint.
	/// </summary>
	private float baselimit = 0.35f;

	[SerializeField]
	private UsableRover usableRover;

	[SerializeField]
	private ConvertibleAccumulatorComponent accumulatorComponent;

	private Rigidbody _parentRigidbody;

	/// <summary>
	/// Running ChangeJointRange coroutine. It is stopped before another one starts so two ramps
	/// never fight over the joint.
	/// </summary>
	private Coroutine changeJointRangeCor;

	/// <summary>
	/// Set by SetlockTrailerSteering. It makes LockTrailer reset the joint to baselimit and the
	/// steer angle to 25 once.
	/// </summary>
	private bool lockTrailerSteeringChanged;

	[SerializeField]
	private RoverInsideArea roverInsideArea;

	/// <summary>
	/// Raised when the player takes the seat and halfway through a free fall window in
	/// DisableFreeFall.
	/// </summary>
	public static event OnRover OnRoverEnter;

	/// <summary>
	/// The bucket belongs to the trailer, so this goes through CurrentTrailer.
	/// </summary>
	protected override RoverBucket GetBucket()
	{
		return CurrentRoverBucket;
	}

	[SerializeField]
	protected RoverPanelController roverPanelController;
	private Trailer _currentTrailer;

	/// <summary>
	/// Reads the Trailer component from the trailer object on first access and caches it.
	/// </summary>
	public Trailer CurrentTrailer
	{
		get
		{
			if (_currentTrailer == null)
			{
				_currentTrailer = trailer.gameObject.GetComponent<Trailer>();
			}

			return _currentTrailer;
		}
	}

	private RoverBucket CurrentRoverBucket
	{
		get
		{
			return CurrentTrailer.GetRoverBucket();
		}
	}

	public RoverPanelController RoverPanelController
	{
		get
		{
			return roverPanelController;
		}
	}

	/// <summary>
	/// Brings the wrecked rover back at the repairer's position. Both objects are reactivated and
	/// each health is set to 0.01 without notification. A change of max health is then applied as
	/// intentional damage. Wreck pieces are destroyed, the rover is dropped to the ground and it is
	/// left parked with its controller disabled.
	/// </summary>
	public override void repair(RoverRepairer RR)
	{
		vehicleController.gameObject.SetActive(true);
		trailer.gameObject.SetActive(true);
		isDestroyed = false;

		// These are the vitals on this object or a parent, which is the rover itself. The variable
		// name is kept as written.
		UnitVitals player = GetComponentInParent<UnitVitals>();
		player.Entity.Health.SetAndDontUpdate(0.01f);
		player.Try_ChangeHealth(UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.HealthEventData.Set(player.m_MaxHealth, null, Vector3.zero, Vector3.zero, 0f),
			EntityEventHandler.DamageType.Intentional, true);

		UnitVitals trailerVitals = trailer.GetComponentInParent<UnitVitals>();
		trailerVitals.Entity.Health.SetAndDontUpdate(0.01f);
		trailerVitals.Try_ChangeHealth(UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.HealthEventData.Set(trailerVitals.m_MaxHealth, null, Vector3.zero, Vector3.zero, 0f),
			EntityEventHandler.DamageType.Intentional, true);

		// Resets the destroyed flag on the death handler as well, so a later death runs again.
		player.GetComponent<EntityDeathHandler>().setIsDestroyed(false);

		foreach (var o in trashAfterDestroy)
		{
			Destroy(o);
		}

		// The trailer moves by the same offset as the rover so the hitch spacing is kept. For
		// example, a rover at (10,0,0) moved to a repairer at (4,0,0) gives a difference of
		// (6,0,0), so a trailer at (0,0,-8) ends up at (-6,0,-8).
		Vector3 difference = vehicleController.transform.position - RR.transform.position;
		vehicleController.transform.position = RR.transform.position;
		trailer.transform.position -= difference;

		// snapToTerrain only adjusts height, after the horizontal move above.
		snapToTerrain();

		trashAfterDestroy.Clear();
		retry();

		isInside = false;
		interactable = true;
		candrive = true;
		vehicleController.Sleep();
		vehicleController.enabled = false;

		trailer.Sleep();

		// An installed board does not survive the repair: its HP is zeroed and it is broken.
		if (boardController.isInstalled)
		{
			boardController.structureHPPercent = 0f;
			boardController.BreakBoard();
		}

		UltimateSurvivalMod.GameControllerSecond.Achievements.UnlockAchievement(Achievement.NEW_ACHIEVEMENT_ROVER_MECHANIC);
	}

	/// <summary>
	/// Runs only once per destruction because isDestroyed is checked. If the player is seated, or
	/// the crane remote is connected, the cancel handler is removed and the player is forced out
	/// before the wreck is built.
	/// </summary>
	public override void basicDeathMethod()
	{
		if (!isDestroyed)
		{
			isDestroyed = true;
			if (isInside || (CrainManipulation.Instance.remoteController != null && CrainManipulation.Instance.remoteController.DeviceConnected))
			{
#pragma warning disable CS0618
				PlayerInputHandler.OnCancel -= disableRover;
#pragma warning restore CS0618
				Disable();
			}
			doOnNaturalDeath();
		}
	}

	/// <summary>
	/// Listener on the vehicle's health. At 200 HP or below, with an intentional damage type, it
	/// shows one alert and plays an alert clip, then removes itself so the warning is not repeated.
	/// </summary>
	public void WarningVehicleHPCheck()
	{
		UnitVitals vehicleVitals = vehicleController.GetComponent<UnitVitals>();
		if (vehicleVitals != null)
		{
			if (vehicleVitals.Entity.Health.Get() <= 200 && vehicleVitals.Entity.damageType == EntityEventHandler.DamageType.Intentional)
			{
				MonoSingleton<NotificationController>.Instance.ShowMessage(Language.Get(KeyTranslation.WarningExplosion), Values.NotificationValue.HIGH_PRIORITY,
					true, Color.red,
					InfoPanelManager.MType.Alert);
				MonoSingleton<SoundManager>.Instance.PlayAIClipOrTakeToQueue(MonoSingleton<SoundManager>.Instance.alertsSounds, MonoSingleton<SoundManager>.Instance.alertsClips[16]);
				vehicleVitals.Entity.Health.RemoveChangeListener(WarningVehicleHPCheck);
			}
		}
	}

	/// <summary>
	/// Builds the wreck. The base helper handles the vehicle's vitals and the trailer's trash
	/// objects are copied at their current pose with crack effects cleared. The copies are pushed
	/// by the explosion if that was the cause of death. Anything hitched to the trailer is
	/// destroyed with the same explosion, and both vehicle objects are then deactivated.
	/// </summary>
	public override void doOnNaturalDeath()
	{
		trashAfterDestroy.Clear();
		var vehicleVitals = GetComponentInParent<UnitVitals>();
		onNaturalDeathUnitVitals(vehicleVitals);

		var trailerVitals = trailer.GetComponentInParent<UnitVitals>();
		for (int i = 0; i < trailerVitals.trashObjects.Length; i++)
		{
			// Each copy is recorded in trashAfterDestroy so repair can remove it later.
			var t = Instantiate(trailerVitals.trashObjects[i]);
			t.transform.position = trailerVitals.trashObjects[i].transform.position;
			t.transform.rotation = trailerVitals.trashObjects[i].transform.rotation;
			var cracksShaderDetectors = t.GetComponentsInChildren<CracksShaderDetector>(true);
			foreach (var cracksShaderDetector in cracksShaderDetectors)
			{
				cracksShaderDetector.clear();
			}
			t.SetActive(true);
			trashAfterDestroy.Add(t);
			// The force scales with the explosion radius. For example, a radius of 5 and a force
			// modifier of 10 give a force of 50 at the explosion's position, within a radius of 5
			// times the radius modifier.
			if (vehicleVitals.Entity.damageType == EntityEventHandler.DamageType.Explosion)
			{
				var r = t.GetComponentInParent<Rigidbody>();
				if (r != null && vehicleVitals.lastExplosion != null)
				{
					r.AddExplosionForce(vehicleVitals.lastExplosion.radius * vehicleVitals.explosionForceModifier,
						vehicleVitals.lastExplosion.transform.position, vehicleVitals.lastExplosion.radius * vehicleVitals.explosionRadiusModifier);
				}
			}
		}

		List<ExplosionEffect> effect = onNaturalDeathCreateExp(vehicleVitals);

		var currenTrailer = CurrentTrailer;
		// Resistance is zeroed and a damage of -100000 is applied so the hitched object is
		// destroyed with the rover, using the first explosion effect returned by
		// onNaturalDeathCreateExp.
		if (currenTrailer.WhatIsConnected != Trailer.SemiTruckType.None)
		{
			var connectedUnitVitals = currenTrailer.ConnectedObject.GetComponent<UnitVitals>();
			connectedUnitVitals.m_Resistance = 0f;
			connectedUnitVitals.lastExplosion = effect[0];
			connectedUnitVitals.Try_ChangeHealth(UltimateSurvivalMod.GameControllerSecond.MemoryBuffer.HealthEventData.Set(-100000f, null, Vector3.zero, Vector3.zero, 0f),
				EntityEventHandler.DamageType.Explosion, connectedUnitVitals.lastExplosion.CanDestroyObjects);
		}

		vehicleController.gameObject.SetActive(false);
		trailer.gameObject.SetActive(false);
		MonoSingleton<GameEvents>.Instance.CallOnVehicleDestroyed(VehicleType.Rover);
	}

	/// <summary>
	/// Removes the static event handlers listed here. Static events outlive this object and would
	/// otherwise still call into it.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();
		BuildingPiece.OnBuildingDestroy -= FreeFall;
		DataManager.OnStartButtonClick -= OnStrat;
		DataManager.OnLoadFinish -= OnStratLoad;
		DataManager.OnStartButtonClick -= OnStratDestroyed;
		DataManager.OnLoadDataAfter2xBuildings -= OnFinishLoad;
#pragma warning disable CS0618
		PlayerInputHandler.OnCancel -= disableRover;
		PlayerInputHandler.OnCancel -= disableRoverFromController;
#pragma warning restore CS0618

		CameraTypeToggler.OnCameraChange -= CameraChange;
	}

	/// <summary>
	/// Chooses one start path. A new game waits for the start button with renderers hidden. A save
	/// with rover data resumes as driving, destroyed or parked. A save without rover data restores
	/// health after load and may lift the player.
	/// </summary>
	private void Start()
	{
		// The battery is initialised before any load handler can run.
		batteryController.Init(powerDevice);
		if (!DataManager.isLoadData)
		{
			DataManager.OnStartButtonClick += OnStrat;
			ChangeRenderers(false);
		}
		else
		{
			ChangeRenderers(true);
			// The rover entry in the save file decides which handler is queued.
			if (ES2.Exists("GameData?tag=Rover"))
			{
				bool destroyed = false;
				Load();
				var driving = fromES2.driving;
				destroyed = fromES2.isDestroyed;
				// A loaded save picks one start path: driving resumes in the seat with its saved
				// health, a wreck is rebuilt from trash, and otherwise health is restored after load.
				if (!driving)
				{
					if (destroyed)
					{
						DataManager.OnStartButtonClick += OnStratDestroyed;
					}
					else
					{
						DataManager.OnLoadFinish += OnStratLoad;
					}
				}
				else
				{
					// Health is applied immediately in the driving case, while the parked case
					// does it later in OnStratLoad.
					vehicleController.GetComponent<UnitVitals>().Entity.Health.SetAndDontUpdate(fromES2.hp);
					trailer.GetComponent<UnitVitals>().Entity.Health.SetAndDontUpdate(fromES2.semiTrailerHp);
					DataManager.OnStartButtonClick += afterLoadIsDriving;
				}
			}
			else
			{
				// With no rover entry, OnStratLoad skips the health restore, and OnFinishLoad may
				// still adjust the player's height.
				DataManager.OnLoadFinish += OnStratLoad;
				DataManager.OnLoadDataAfter2xBuildings += OnFinishLoad;
			}
		}

		// The hitch module is looked up for trailer handling.
		trailerModule = vehicleController.moduleManager.GetModule<TrailerHitchModule>();
		BuildingPiece.OnBuildingDestroy += FreeFall;
		roverChairBasePos = RoverChair.transform.localPosition;
		// Seat height is fixed at 0.25 above the chair's authored position.
		roverChairSitPosition = roverChairBasePos + new Vector3(0f, 0.25f, 0f);

		boardController.Init();

		GetComponentsInChildren(true, activateCollider);
		softJlimit = new SoftJointLimit();

		UnitVitals vehicleVitals = vehicleController.GetComponent<UnitVitals>();
		if (vehicleVitals != null)
		{
			// Registers the low-health warning. WarningVehicleHPCheck removes it once the warning
			// fires.
			vehicleVitals.Entity.Health.AddChangeListener(WarningVehicleHPCheck);
		}
	}

	/// <summary>
	/// Loads the rover entry using the class that matches the save version and wraps it up to the
	/// newest class. For example, version 25 takes the under-32 case, so the V20 data is wrapped in
	/// V32 and then in V40. With no version number, the newest format is read directly.
	/// </summary>
	private void Load()
	{
		if(DataManager.Instance.SaveFileManager.SaveVersion is { } nullableVersion)
		{
			switch(nullableVersion)
			{
				case < 20:
					RoverDataES2_V10 toBeES2V20 = ES2.Load<RoverDataES2_V10>("GameData?tag=Rover");
					fromES2 = new RoverDataES2_V40(new RoverDataES2_V32(new RoverDataES2_V20(toBeES2V20)));
					break;
				case < 32:
					RoverDataES2_V20 toBeES2V32 = ES2.Load<RoverDataES2_V20>("GameData?tag=Rover");
					fromES2 = new RoverDataES2_V40(new RoverDataES2_V32(toBeES2V32));
					break;
				case < 40:
					RoverDataES2_V32 toBeES2V40 = ES2.Load<RoverDataES2_V32>("GameData?tag=Rover");
					fromES2 = new RoverDataES2_V40(toBeES2V40);
					break;
				default:
					fromES2 = ES2.Load<RoverDataES2_V40>("GameData?tag=Rover");
					break;
			}
		}
		else
		{
			fromES2 = ES2.Load<RoverDataES2_V40>("GameData?tag=Rover");
		}
	}

	/// <summary>
	/// Start-button handler for a new game. It starts unparking, and if the player is already in
	/// vehicle state it resumes driving.
	/// </summary>
	public void OnStrat()
	{
		ChangeIsKinematic(false);

		if (MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.PlayerState1 == UltimateSurvivalMod.GameControllerSecond.PlayerState.Vehicle)
		{
			afterLoadIsDriving();
		}
	}

	/// <summary>
	/// Waits one frame before entering the seat and waking the trailer.
	/// </summary>
	private IEnumerator EnterRover()
	{
		yield return null;

		OnInteractWithoutCondition(GameController.LocalPlayer);
		trailer.Wake();
	}

	/// <summary>
	/// Reacts to a building being destroyed. If it is within distanceToEnablePhysic and the player
	/// is outside, physics is enabled for the given time so the rover can settle, and then it is
	/// parked again.
	/// </summary>
	public void FreeFall(float time, Transform building)
	{
		if (Vector3.Distance(transform.position, building.position) > distanceToEnablePhysic)
		{
			return;
		}

		if (!isInside)
		{
			if (disableFreeFallCor != null)
			{
				StopCoroutine(disableFreeFallCor);
			}

			ChangeIsKinematic(false);
			disableFreeFallCor = StartCoroutine(DisableFreeFall(time));
		}
	}

	/// <summary>
	/// Splits the window in half. For example, time 4 raises OnRoverEnter after 2 s and re-parks
	/// after another 2 s, but only if the player has not got in by then.
	/// </summary>
	private IEnumerator DisableFreeFall(float time)
	{
		yield return new WaitForSeconds(time / 2);

		if (OnRoverEnter != null)
		{
			OnRoverEnter();
		}

		yield return new WaitForSeconds(time / 2);
		if (!isInside)
		{
			ChangeIsKinematic(true);
		}

		disableFreeFallCor = null;
	}

	/// <summary>
	/// Parked load path. A wake and sleep cycle happens first, Dis re-parks 0.5 s later, and saved
	/// health is applied if rover data exists.
	/// </summary>
	private void OnStratLoad()
	{
		vehicleController.Wake();
		trailer.Wake();
		vehicleController.Sleep();
		trailer.Sleep();
		Invoke(nameof(Dis), 0.5f);
		UnitVitals vehicleVitals = vehicleController.GetComponent<UnitVitals>();
		UnitVitals trailerVitals = trailer.GetComponent<UnitVitals>();
		if (ES2.Exists("GameData?tag=Rover"))
		{
			Load();
			vehicleVitals.Entity.Health.SetAndDontUpdate(fromES2.hp);
			trailerVitals.Entity.Health.SetAndDontUpdate(fromES2.semiTrailerHp);
		}
	}

	/// <summary>
	/// If the player loads within 3 units of the rover, only their height is set to the rover's
	/// height. Any exception is logged rather than stopping the load.
	/// </summary>
	private void OnFinishLoad()
	{
		Debug.Log("Is Inside                                                     :" + (transform.position - GameController.LocalPlayer.transform.position).magnitude);
		try
		{
			if ((transform.position - GameController.LocalPlayer.transform.position).magnitude < 3f)
			{
				Debug.Log("Is Inside");
				GameController.LocalPlayer.transform.position = new Vector3(GameController.LocalPlayer.transform.position.x, transform.position.y, GameController.LocalPlayer.transform.position.z);
			}
		}
		catch(System.Exception e)
		{
			Debug.LogError("Exception caught: " + e.Message);
			Debug.LogError("Stack Trace: " + e.StackTrace);
		}
	}

	/// <summary>
	/// Rebuilds a saved wreck. trashPositions and trashRotations hold the vehicle pieces first and
	/// then the trailer pieces. With 3 vehicle pieces and 2 trailer pieces, the trailer pieces read
	/// entries 3 and 4, so the arrays need at least that many entries. Without the destroyed flag,
	/// only health and the death flag are reset.
	/// </summary>
	private void OnStartDestroyedFromES2(float hp, float semiTrailerHp, bool isDestroyed, float repairHp, CordsES2[] trashPositions,
		Vector3[] trashRotations)
	{
		vehicleController.Wake();
		UnitVitals vehicleVitals = vehicleController.GetComponent<UnitVitals>();
		UnitVitals trailerVitals = trailer.GetComponent<UnitVitals>();
		vehicleVitals.Entity.Health.SetAndDontUpdate(hp);
		trailerVitals.Entity.Health.SetAndDontUpdate(semiTrailerHp);
		if (isDestroyed)
		{
			this.isDestroyed = true;

			// i is declared outside the loop so the trailer loop can offset its indices past the
			// vehicle entries.
			int i = 0;
			for (; i < vehicleVitals.trashObjects.Length; i++)
			{
				var t = Instantiate(vehicleVitals.trashObjects[i]);
				// A RoverRepairer piece keeps the saved repair progress.
				if (vehicleVitals.trashObjects[i].GetComponent<RoverRepairer>())
				{
					t.GetComponent<RoverRepairer>().hp = repairHp;
				}

				var cracksShaderDetectors = t.GetComponentsInChildren<CracksShaderDetector>(true);
				foreach (var cracksShaderDetector in cracksShaderDetectors)
				{
					cracksShaderDetector.clear();
				}

				t.transform.position = StandardCords.GetRelativePosition(trashPositions[i]);
				t.transform.eulerAngles = trashRotations[i];
				trashAfterDestroy.Add(t);
				t.SetActive(true);
			}

			for (int j = 0; j < trailerVitals.trashObjects.Length; j++)
			{
				var t = Instantiate(trailerVitals.trashObjects[j]);
				var cracksShaderDetectors = t.GetComponentsInChildren<CracksShaderDetector>(true);
				foreach (var cracksShaderDetector in cracksShaderDetectors)
				{
					cracksShaderDetector.clear();
				}

				t.transform.position = StandardCords.GetRelativePosition(trashPositions[i + j]);
				t.transform.eulerAngles = trashRotations[i + j];
				trashAfterDestroy.Add(t);
				t.SetActive(true);
			}

			vehicleController.gameObject.SetActive(false);
			trailer.gameObject.SetActive(false);
		}
		else
		{
			isDestroyed = false;
			vehicleVitals.GetComponent<EntityDeathHandler>().setIsDestroyed(false);
		}
	}

	/// <summary>
	/// Start-button handler for a destroyed rover. It does nothing when the save has no rover
	/// entry.
	/// </summary>
	private void OnStratDestroyed()
	{
		if (!ES2.Exists("GameData?tag=Rover"))
		{
			return;
		}
		Load();
		OnStartDestroyedFromES2(fromES2.hp, fromES2.semiTrailerHp, fromES2.isDestroyed, fromES2.repairHp, fromES2.trashPositions, fromES2.trashRotations);
	}

	/// <summary>
	/// Re-validates the trailer. It can also be run from the inspector context menu.
	/// </summary>
	[ContextMenu("Retry")]
	public void retry()
	{
		trailer.Validate();
	}

	/// <summary>
	/// Shows or hides every object in Renderers. Start keeps them hidden in a new game until the
	/// start button is pressed.
	/// </summary>
	private void ChangeRenderers(bool enabled)
	{
		foreach (GameObject go in Renderers)
		{
			go.SetActive(enabled);
		}
	}

	public List<GameObject> Renderers;

	/// <summary>
	/// Moves the rover and shifts the trailer by the same offset, without rotating the trailer. It
	/// then unparks so the pair can settle, and Dis parks them again after 2.5 s.
	/// </summary>
	public void SpawnRover(Vector3 roverPosition, Quaternion roverRotation)
	{
		vehicleController.gameObject.SetActive(true);
		trailer.gameObject.SetActive(true);
		vehicleController.transform.rotation = roverRotation;

		Vector3 difference = vehicleController.transform.position - roverPosition;
		vehicleController.transform.position = roverPosition;
		trailer.transform.position -= difference;

		SpawnRoverSecondPart();
		ChangeIsKinematic(false);
		Invoke(nameof(Dis), 2.5f);
	}

	/// <summary>
	/// Places both objects at exact poses and keeps them kinematic. Dis runs after 2.5 s to finish
	/// parking.
	/// </summary>
	public void SpawnRover(Vector3 roverPosition, Vector3 trailerPosition, Quaternion roverRotation, Quaternion trailerRotation)
	{
		vehicleController.gameObject.SetActive(true);
		trailer.gameObject.SetActive(true);
		vehicleController.transform.rotation = roverRotation;
		trailer.transform.rotation = trailerRotation;

		vehicleController.transform.position = roverPosition;
		trailer.transform.position = trailerPosition;

		SpawnRoverSecondPart();
		ChangeIsKinematic(true);
		Invoke(nameof(Dis), 2.5f);
	}

	/// <summary>
	/// The angular velocity cap is set to zero and velocity is cleared before placement so neither
	/// body spins while being placed. Dis restores the cap after 9 s.
	/// </summary>
	public void SpawnRoverDefaultTrailerPosition(Vector3 roverPosition, Quaternion roverRotation)
	{
		vehicleController.gameObject.SetActive(true);
		vehicleController.vehicleRigidbody.velocity = Vector3.zero;
		vehicleController.vehicleRigidbody.maxAngularVelocity = 0f;
		trailer.vehicleRigidbody.velocity = Vector3.zero;
		trailer.vehicleRigidbody.maxAngularVelocity = 0f;
		trailer.gameObject.SetActive(true);
		vehicleController.transform.rotation = roverRotation;
		trailer.transform.rotation = roverRotation;

		// The rover is lifted 0.5 along this object's up. The trailer sits 8.557 behind along the
		// rover's rotated forward, so an identity rotation at the origin puts it at (0,0,-8.557).
		vehicleController.transform.position = roverPosition + transform.up * 0.5f;
		trailer.transform.position = roverPosition - roverRotation * new Vector3(0, 0, 8.557f);

		SpawnRoverSecondPart();
		ChangeIsKinematic(false);
		Invoke(nameof(Dis), 9f);
	}

	/// <summary>
	/// Shared spawn tail. It clears both velocities, shows the model, re-validates the trailer and
	/// leaves the rover unoccupied, enterable, asleep and with its controller disabled.
	/// </summary>
	protected void SpawnRoverSecondPart()
	{
		transform.parent.GetComponent<Rigidbody>().velocity = Vector3.zero;
		transform.parent.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		tyl.GetComponent<Rigidbody>().velocity = Vector3.zero;
		tyl.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		ChangeRenderers(true);
		retry();
		isInside = false;
		interactable = true;
		candrive = true;
		vehicleController.Sleep();
		vehicleController.enabled = false;
		trailer.Sleep();
	}

	/// <summary>
	/// Casts down up to 100 units from 0.645 below this object on ground and building layers,
	/// ignoring triggers. The rover is put on the hit height and the trailer moves by the same
	/// amount, so a rover at y 12 over a hit at y 10 lowers both by 2. Crane panel notifications
	/// are cleared 0.1 s later.
	/// </summary>
	public void snapToTerrain()
	{
		RaycastHit hit;

		if (Physics.Raycast(transform.position + Vector3.down * 0.645f, Vector3.down, out hit, 100,
			LayerMask.GetMask("Default", "Building Piece", "BuildingsOutsides", "MapMagic"), QueryTriggerInteraction.Ignore))
		{
			Vector3 difference = vehicleController.transform.position -
								new Vector3(vehicleController.transform.position.x, hit.point.y, vehicleController.transform.position.z);
			Debug.Log(hit.transform.gameObject + " " + hit.point.y);
			vehicleController.transform.position = new Vector3(vehicleController.transform.position.x, hit.point.y,
				vehicleController.transform.position.z);
			trailer.transform.position -= difference;
			Invoke(nameof(afterSnapToTerrain), 0.1f);
		}
	}

	public void afterSnapToTerrain()
	{
		CrainManipulation.Instance.RPC.removeAllNotification();
		CrainManipulation.Instance.RPC.SemiTrailerHandler = null;
	}

	public void SetMaxBattery()
	{
		accumulatorComponent.ChangeMaxAccumulatorPowerOnSpawn();
	}

	/// <summary>
	/// Restores the driving state after a load. The character controller is disabled, the player is
	/// put in the rover's inside area, physics is unparked with zero velocity and the controller
	/// and crane are enabled. It unsubscribes itself from the start button so it runs once.
	/// </summary>
	public void afterLoadIsDriving()
	{
		GameController.LocalPlayer.GetComponent<CharacterController>().enabled = false;
		MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.InsideAreaController.PlayerEnterArea(roverInsideArea);
		vehicleController.Wake();
		ChangeIsKinematic(false);
		vehicleController.GetComponent<Rigidbody>().useGravity = true;
		vehicleController.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
		vehicleController.GetComponent<Rigidbody>().angularVelocity = new Vector3(0, 0, 0);
		trailer.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
		trailer.GetComponent<Rigidbody>().angularVelocity = new Vector3(0, 0, 0);
		GameController.LocalPlayer.GetComponent<CameraTypeToggler>().FollowPosition.vehiclefollowed = cameraFollow;
		Crain.Enable = true;
		isInside = true;
		vehicleController.enabled = true;
		trailer.Wake();
		DataManager.OnStartButtonClick -= afterLoadIsDriving;

		UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetTPP.UnloadZoneMessageGUITPP.ConditionRoverDriveMode = true;
	}

	public UsableRover UsableRover
	{
		get
		{
			return usableRover;
		}
	}

	public bool IsRobotIn
	{
		get
		{
			return _isRobotIn;
		}
		set
		{
			_isRobotIn = value;
		}
	}

	public RoverInsideArea RoverInsideArea
	{
		get
		{
			return roverInsideArea;
		}
	}

	/// <summary>
	/// Moves the status display to the centre marker and tilts it 90 degrees on X, keeping its Y
	/// and Z angles.
	/// </summary>
	[ContextMenu("RepositionStatus")]
	public void RepositionStatus()
	{
		roverStatus.transform.position = new Vector3(centerStatusPosition.position.x, centerStatusPosition.position.y, centerStatusPosition.position.z);
		roverStatus.transform.rotation = Quaternion.Euler(new Vector3(90f, roverStatus.transform.eulerAngles.y, roverStatus.transform.eulerAngles.z));
	}

	/// <summary>
	/// Parked state used after spawns and loads. It restores the angular velocity cap, sleeps the
	/// vehicle, turns off the crane, makes both bodies kinematic and sleeps the trailer.
	/// </summary>
	public void Dis()
	{
		vehicleController.vehicleRigidbody.maxAngularVelocity = defaultAngularVelocity;
		trailer.vehicleRigidbody.maxAngularVelocity = defaultAngularVelocity;
		vehicleController.Sleep();
		Crain.Enable = false;
		vehicleController.Sleep();
		ChangeIsKinematic(true);
		trailer.Sleep();
	}

	/// <summary>
	/// Camera switch while seated. First person hides the helmet and head and narrows the beam; any
	/// other mode shows the helmet or the head and widens the beam.
	/// </summary>
	private void CameraChange(CameraTypeToggler.CameraType type)
	{
		if (type == CameraTypeToggler.CameraType.FPP)
		{
			foreach (GameObject go in helmet)
			{
				go.SetActive(false);
			}

			actorHead.SetActive(false);

			CrainManipulation.Instance.RPC.makeBeamSmaller();
		}
		else
		{
			SwitchHelmetHead();
			CrainManipulation.Instance.RPC.makeBeamBigger();
		}
	}

	/// <summary>
	/// The head is shown only when there is no helmet. It is set inside the loop, so with an empty
	/// helmet list the head is left unchanged.
	/// </summary>
	private void SwitchHelmetHead()
	{
		bool hasHelmet = MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.PlayerHasHelmet;

		foreach (GameObject go in helmet)
		{
			go.SetActive(hasHelmet);
			actorHead.SetActive(!hasHelmet);
		}
	}

	/// <summary>
	/// The Use prompt appears only when the player is awake, outside the rover and inside the light
	/// trigger.
	/// </summary>
	public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction)
	{
		base.OnRaycastStart(player, allowInteraction);
		if(!MonoSingleton<PlayerDayCycle>.Instance.underSleep)
		{
			if(!isInside)
			{
				if(CrainManipulation.Instance.RPC.inLightEnabler.IsPlayerInTrigger())
				{
					GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
					GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Use));
				}
			}
		}
	}

	/// <summary>
	/// Recomputes the prompt every frame with the same conditions and clears it when they no longer
	/// hold.
	/// </summary>
	public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction)
	{
		base.OnRaycastUpdate(player, allowInteraction);
		GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
		if (!MonoSingleton<PlayerDayCycle>.Instance.underSleep && !isInside && CrainManipulation.Instance.RPC.inLightEnabler.IsPlayerInTrigger())
		{
			GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);
			GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Use));
		}
		else
		{
			GameController.Crossair.listOfMessages[0].Toggle(false, false);
			GameController.Crossair.listOfMessages[0].SetText("");
		}
	}

	/// <summary>
	/// Hides and empties the prompt when the player stops looking at the rover.
	/// </summary>
	public override void OnRaycastEnd(PlayerEventHandler player)
	{
		base.OnRaycastEnd(player);
		GameController.Crossair.listOfMessages[0].Toggle(false, false);
		GameController.Crossair.listOfMessages[0].SetText("");
	}

	/// <summary>
	/// Seat entry used when loading into the rover. It sets up the camera, seat, input and the
	/// cancel handler, but unlike OnInteractWithoutCondition it does not check the entry flags or
	/// call startUseBase.
	/// </summary>
	public void interactRoverFromLoad(PlayerEventHandler player)
	{
		ThirdPersonOrbitCamMod cameraTPP = UltimateSurvivalMod.GameControllerSecond.cameraTypeToggler.TPPCameraScript;
		if (!cameraTPP.initialized)
		{
			cameraTPP.Awake();
		}
		cameraTPP.player = MonoSingleton<CrainManipulation>.Instance.transform;
		cameraTPP.pivotOffsetToChange = new Vector3(0f, 7f, -5f);
		cameraTPP.camOffsetToChange = new Vector3(0f, 0f, -1f);
		cameraTPP.vechivleHeightOff = 7f;
		CameraTypeToggler.OnCameraChange += CameraChange;
		transformToKeepMouseLookOriginal = MouseLook.Instance.TransformToKeep;

		GameController.LocalPlayer.GetComponent<CCDrivenController>().forceStopCrouch();

		MouseLook.Instance.SetHeight(false);

		MouseLook.Instance.TransformToKeep = transformToKeepMouseLook;

		// The camera's parent and local position are saved before reparenting so Disable can put
		// them back.
		cameraParentOriginal = GameController.LocalPlayer.GetComponent<CameraTypeToggler>().FPPCamera.transform.parent;
		positionCameraOriginal = GameController.LocalPlayer.GetComponent<CameraTypeToggler>().FPPCamera.transform.localPosition;
		GameController.LocalPlayer.GetComponent<CameraTypeToggler>().FPPCamera.transform.parent = cameraParent;
		GameController.LocalPlayer.GetComponent<CameraTypeToggler>().FPPCamera.transform.localPosition = positionCameraRover;

		if (OnClick != null)
			OnClick.Invoke();
		GameController.LocalPlayer.transform.parent = placeForPlayer.transform;
		GameController.LocalPlayer.transform.localPosition = malePlayerPosition;
		GameController.LocalPlayer.transform.localRotation = Quaternion.Euler(0, 0, 0);

#pragma warning disable CS0618
		PlayerInputHandler.OnCancel += disableRover;
#pragma warning restore CS0618
		Start_SetVehicleSpeedBasedOnBatteryCharage_Coroutine();
		GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>().disableThings(OccupyVelhicleType.Rover, this);
		GameController.LocalPlayer.GetComponentInChildren<MouseLook>(true).limitX = true;
		MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.PlayerState1 = UltimateSurvivalMod.GameControllerSecond.PlayerState.Vehicle;
		isInside = true;
		drivenFrom = StandardCords.GetAbsolutePosition(vehicleController.transform.position, false);
		candrive = false;
		for (int i = 0; i < ToControll.Length; i++)
		{
			ToControll[i].SetActive(true);
		}

		actorObj.SetActive(true);
		SwitchHelmetHead();
		CrainManipulation.Instance.RPC.makeBeamSmaller();
		CrainManipulation.Instance.RPC.disableInteriorLights();
		RFallDamage.checking(true);

		CrainManipulation.Instance.RPC.inLightEnabler.screens.SetActive(true);
		UltimateSurvivalMod.GameControllerSecond.RewiredInput.setRoverInput();

		UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetTPP.UnloadZoneMessageGUITPP.ConditionRoverDriveMode = true;
	}

	/// <summary>
	/// Uses the door without wearing it down, and only when it is open, so it ends closed.
	/// </summary>
	public void forceCloseRoverDoors(PlayerEventHandler player)
	{
		if (roverDoor.Open)
		{
			roverDoor.forceUse(player, consumeDurability: false);
		}
	}

	/// <summary>
	/// Shared tail of entering. It closes the doors, enables the crane and vehicle, records
	/// drivenFrom for the distance event and switches input to the rover. While prepared for the
	/// campaign, the rigidbodies stay parked and the trailer stays asleep. UnlockDrive calls it
	/// again to finish activation.
	/// </summary>
	public void startUseBase(PlayerEventHandler player)
	{
		if (OnClick != null)
		{
			OnClick.Invoke();
		}

		GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>().CurrentVehicleEnabler = this;

		forceCloseRoverDoors(player);

		MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.envSounds, MonoSingleton<SoundManager>.Instance.vehicleClips,
			12, false);

		MonoSingleton<CrainManipulation>.Instance.forceCloseEndsDoor();

		if (!isPreparedForCampaigne)
		{
			ChangeIsKinematic(false);
		}

		Crain.Enable = true;
		vehicleController.Wake();
		vehicleController.enabled = true;

		MainPanel.SetActive(true);
		MainPanelSmallTopScreens.SetActive(true);
		RightPanel.SetActive(false);

		isInside = true;
		drivenFrom = StandardCords.GetAbsolutePosition(vehicleController.transform.position, false);
		if (!isPreparedForCampaigne)
		{
			trailer.Wake();
			trailer.GetComponent<Rigidbody>().isKinematic = false;
		}

		GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Use));

		CrainManipulation.Instance.RPC.disableInteriorLights();

		if (MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance)
		{
			MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.InsideAreaController.ResetPlayerTriggerAreasCounter();
		}
		RFallDamage.checking(true);
		UltimateSurvivalMod.GameControllerSecond.RewiredInput.setRoverInput();

		UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetTPP.UnloadZoneMessageGUITPP.ConditionRoverDriveMode = true;
		VehicleReset.CheckLocation();
	}

	/// <summary>
	/// Entry from the crane controller. The cancel key is routed to disableRoverFromController,
	/// which never calls Disable.
	/// </summary>
	public void startFromController(PlayerEventHandler player)
	{
		GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>().disableThingsFromController(OccupyVelhicleType.Rover, this);

		MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.envSounds, MonoSingleton<SoundManager>.Instance.vehicleClips,
			12, false);
#pragma warning disable CS0618
		PlayerInputHandler.OnCancel += disableRoverFromController;
#pragma warning restore CS0618
		startUseBase(player);
	}

	/// <summary>
	/// Main seat entry. The chair is lowered and a click sound plays before the guards, so both
	/// happen even on an early return. Dragging must stop first, and entry is refused while already
	/// inside, blocked or not allowed to drive.
	/// </summary>
	public void OnInteractWithoutCondition(PlayerEventHandler player)
	{
		MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds,
		MonoSingleton<SoundManager>.Instance.interfaceClips, 5, false);
		RoverChair.transform.localPosition = roverChairSitPosition;
		if (GameController.LocalPlayer.SelectedDragableObject.Get() != null)
		{
			if (!GameController.LocalPlayer.DragObject.TryStop())
			{
				return;
			}
		}

		if (isInside || !interactable || !candrive)
		{
			return;
		}

		CameraTypeToggler componetCameraTypeToggler = GameController.LocalPlayer.GetComponent<CameraTypeToggler>();
		// Sonar stencils depend on the camera type. In third person the world camera draws the
		// stencil; otherwise the rover panel does.
		if (componetCameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP)
		{
			if (MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.MapMagicObject)
			{
				MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.MapMagicObject.ChangeSonarMaterial(true);
			}

			RoverPanelController.ToggleMinerSonarOperatorStencil(false);
			GameController.WorldCamera.GetComponent<WorldCamera>().ToggleMinerSonarOperatorStencil(true);
		}
		else
		{
			if (MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.MapMagicObject)
			{
				MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.MapMagicObject.ChangeSonarMaterial(false);
			}

			RoverPanelController.ToggleMinerSonarOperatorStencil(true);
			GameController.WorldCamera.GetComponent<WorldCamera>().ToggleMinerSonarOperatorStencil(false);
		}

		GameController.WorldCamera.GetComponent<WorldCamera>().EnableUICamera();
		roverPanelController.SetUILayerForUIObjects();

		if (MonoSingleton<PlayerAndSuitParams>.Instance.flashLightEnabled())
		{
			MonoSingleton<PlayerAndSuitParams>.Instance.forceToogleFlashlight();
		}

		// From here the player counts as seated, and candrive stays false until the exit delay
		// ends.
		candrive = false;

		if (OnRoverEnter != null)
		{
			OnRoverEnter.Invoke();
		}
		MonoSingleton<CrainManipulation>.Instance.disableRoverRigidAfterTime();

		MainPanel.SetActive(true);
		MainPanelSmallTopScreens.SetActive(true);
		RightPanel.SetActive(false);

		transform.parent.GetComponent<Rigidbody>().velocity = Vector3.zero;
		transform.parent.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
		tyl.GetComponent<Rigidbody>().velocity = Vector3.zero;
		tyl.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;


		MonoSingleton<SoundManager>.Instance.Mute(MonoSingleton<SoundManager>.Instance.playerMixer);
		MonoSingleton<SoundManager>.Instance.PlayPriorityMusic(MonoSingleton<SoundManager>.Instance.musicAudio,
		MonoSingleton<SoundManager>.Instance.musicClips, musicPlayer);

		ThirdPersonOrbitCamMod cameraTPP = UltimateSurvivalMod.GameControllerSecond.cameraTypeToggler.TPPCameraScript;
		if (!cameraTPP.initialized)
		{
			cameraTPP.Awake();
		}

		cameraTPP.player = MonoSingleton<CrainManipulation>.Instance.transform;
		cameraTPP.pivotOffsetToChange = new Vector3(0f, 7f, -5f);
		cameraTPP.camOffsetToChange = new Vector3(0f, 0f, -1f);
		cameraTPP.vechivleHeightOff = 7f;
		if (cameraTPP.enabled)
		{
			cameraTPP.OnEnable();
		}

		CameraTypeToggler.OnCameraChange += CameraChange;

		GameController.LocalPlayer.GetComponent<PlayerBuilder>().m_BuildingHelpers.ClearPreview(true, true);
		GameController.LocalPlayer.Crouch.ForceStop();
		GameController.LocalPlayer.Run.ForceStop();
		GameController.LocalPlayer.Walk.ForceStop();
		// Saved before the target is replaced so Disable can restore it.
		transformToKeepMouseLookOriginal = MouseLook.Instance.TransformToKeep;

		MouseLook.Instance.SetHeight(false);

		MouseLook.Instance.TransformToKeep = transformToKeepMouseLook;

		GameObject camera = componetCameraTypeToggler.FPPCamera;
		cameraParentOriginal = camera.transform.parent;
		positionCameraOriginal = camera.transform.localPosition;
		camera.transform.parent = cameraParent;
		camera.transform.localPosition = positionCameraRover;

		GameController.LocalPlayer.transform.parent = placeForPlayer.transform;
		GameController.LocalPlayer.transform.localPosition = malePlayerPosition;
		GameController.LocalPlayer.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>().disableThings(OccupyVelhicleType.Rover, this);
		MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.PlayerState1 = UltimateSurvivalMod.GameControllerSecond.PlayerState.Vehicle;
		GameController.LocalPlayer.GetComponentInChildren<MouseLook>(true).limitX = true;
		RepositionStatus();
		MonoSingleton<GameEvents>.Instance.CallOnVehicleEnter(VehicleType.Rover);

		// startUseBase runs after the player state is already Vehicle, so the crouch check that
		// follows always sees vehicle state.
		startUseBase(player);

		if (MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.PlayerState1 ==
			UltimateSurvivalMod.GameControllerSecond.PlayerState.Vehicle)
		{
			if (GameController.LocalPlayer.Crouch.Active)
			{
				GameController.LocalPlayer.GetComponent<CCDrivenController>().forceStopCrouch();
				Debug.LogError($"Crouch: {GameController.LocalPlayer.Crouch.Active}");
			}
		}

		// In third person the raycast manager is switched off and the current raycast target is
		// ended and cleared so no prompt stays on screen.
		if (componetCameraTypeToggler.cameraType == CameraTypeToggler.CameraType.TPP)
		{
			SwitchHelmetHead();
			MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.RaycastManager.enabled = false;
			RaycastData raycastData = GameController.LocalPlayer.RaycastData.Get();
			if (raycastData)
			{
				if (raycastData.ObjectIsInteractable)
				{
					raycastData.InteractableObject.OnRaycastEnd(GameController.LocalPlayer);
				}

				GameController.LocalPlayer.RaycastData.Set(null);
			}
		}
		else
		{
			actorHead.SetActive(false);
			foreach (GameObject go in helmet)
			{
				go.SetActive(false);
			}

			CrainManipulation.Instance.RPC.makeBeamSmaller();
		}

		for (int i = 0; i < ToControll.Length; i++)
		{
			ToControll[i].SetActive(true);
		}

		actorObj.SetActive(true);
		componetCameraTypeToggler.FollowPosition.vehiclefollowed = cameraFollow;
#pragma warning disable CS0618
		PlayerInputHandler.OnCancel += disableRover;
#pragma warning restore CS0618

		// Resumes scanning if the sonar button is showing.
		if (roverPanelController.sonarRadarButton.activeSelf)
		{
			roverPanelController.ToggleScan(true);
		}
	}

	/// <summary>
	/// Player entry. It needs the player inside the rover's light trigger and no open pause menu.
	/// </summary>
	public override void OnInteract(PlayerEventHandler player)
	{
		if (!CrainManipulation.Instance.RPC.inLightEnabler.IsPlayerInTrigger())
		{
			return;
		}

		if (MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.PauseMenuManager.IsActive)
		{
			return;
		}

		// The battery speed coroutine starts here (or in interactRoverFromLoad for a load into the
		// seat) and stops in disableRoverBase.
		Start_SetVehicleSpeedBasedOnBatteryCharage_Coroutine();
		OnInteractWithoutCondition(player);
	}

	/// <summary>
	/// Blocks interaction for 0.6 s and then enters the seat.
	/// </summary>
	private IEnumerator WaitForActivity(PlayerEventHandler player)
	{
		interactable = false;
		yield return new WaitForSeconds(0.6f);
		interactable = true;
		OnInteractWithoutCondition(player);
	}

	/// <summary>
	/// Shared exit for every leave path. It turns off sonar and the UI camera, records the distance
	/// driven since drivenFrom, sleeps the vehicle and restores player input. The pause menu is
	/// blocked until WihoutItBug: NestStepDisable parks after 0.1 s, and 0.5 s later the pause menu
	/// unblocks and candrive returns.
	/// </summary>
	public void disableRoverBase()
	{
		if (MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.MapMagicObject)
		{
			MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.MapMagicObject.ChangeSonarMaterial(false);
		}

		GameController.WorldCamera.GetComponent<WorldCamera>().ToggleMinerSonarOperatorStencil(false);
		RoverPanelController.ToggleMinerSonarOperatorStencil(false);
		RoverPanelController.ToggleScan(false);

		GameController.WorldCamera.GetComponent<WorldCamera>().DisableUICamera();
		roverPanelController.SetWheelColliderIgnoreLayerForUIObjects();

		MainPanel.SetActive(true);
		MainPanelSmallTopScreens.SetActive(true);
		RightPanel.SetActive(true);
		RoverChair.transform.localPosition = roverChairBasePos;

		Crain.onRoverExit();
		MonoSingleton<GameEvents>.Instance.CallOnVehicleDistanceTraveled(VehicleType.Rover, Vector3.Distance(drivenFrom, StandardCords.GetAbsolutePosition(vehicleController.transform.position, false)));
		isInside = false;
		vehicleController.Sleep();
		Crain.Enable = false;
		trailer.Sleep();
		MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.PauseMenuManager.Blocked = true;

		Invoke(nameof(NestStepDisable), 0.1f);
		RFallDamage.checking(false);
		UltimateSurvivalMod.GameControllerSecond.RewiredInput.setPlayerMovementInput();
		UltimateSurvivalMod.GameControllerSecond.cameraTypeToggler.TPPCameraScript.mode = ThirdPersonOrbitCamMod.Mode.Normal;
		MouseLook.Instance.locked = false;
		UltimateSurvivalMod.GameControllerSecond.helmetGUI.HelmetTPP.UnloadZoneMessageGUITPP.ConditionRoverDriveMode = false;

		Stop_SetVehicleSpeedBasedOnBatteryCharage_Coroutine();
		VehicleReset.StopCheckLocation();
	}

	/// <summary>
	/// Cancel handler for a controller entry. It stays seated while the first-person crane camera
	/// is in use, while the crane frame flag is set or while the crane can be used. Otherwise it
	/// unsubscribes and runs only the shared exit.
	/// </summary>
	public void disableRoverFromController()
	{
		RoverChair.transform.localPosition = roverChairBasePos;
		if (UltimateSurvivalMod.GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.FPP
			&& MonoSingleton<CrainManipulation>.Instance.CanUse && CrainManipulation.Instance.RPC.craneCameraEnabled
			|| CrainManipulation.Instance.RPC.disableCrainCameraFrame)
		{
			return;
		}

		if (MonoSingleton<CrainManipulation>.Instance.CanUse)
		{
			return;
		}

#pragma warning disable CS0618
		PlayerInputHandler.OnCancel -= disableRoverFromController;
#pragma warning restore CS0618
		disableRoverBase();
	}

	/// <summary>
	/// Same as disableRoverFromController, except that crane usability alone does not block the
	/// exit.
	/// </summary>
	public void disableRoverFromControllerCrane()
	{
		RoverChair.transform.localPosition = roverChairBasePos;
		if (UltimateSurvivalMod.GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.FPP
			&& MonoSingleton<CrainManipulation>.Instance.CanUse && CrainManipulation.Instance.RPC.craneCameraEnabled
			|| CrainManipulation.Instance.RPC.disableCrainCameraFrame)
		{
			return;
		}

#pragma warning disable CS0618
		PlayerInputHandler.OnCancel -= disableRoverFromController;
#pragma warning restore CS0618
		disableRoverBase();
	}

	/// <summary>
	/// Cancel handler for a normal entry. After the crane guards, the player gets out if the rover
	/// is grounded or slower than 5.5 while seated. Otherwise a grounding wait starts, polling
	/// every 0.1 s for up to 3 s before calling this method again. If the rover is still airborne
	/// and fast at that point, another wait begins.
	/// </summary>
	public void disableRover()
	{
		RoverChair.transform.localPosition = roverChairBasePos;
		if (UltimateSurvivalMod.GameControllerSecond.cameraTypeToggler.cameraType == CameraTypeToggler.CameraType.FPP
			&& MonoSingleton<CrainManipulation>.Instance.CanUse && CrainManipulation.Instance.RPC.craneCameraEnabled
			|| CrainManipulation.Instance.RPC.disableCrainCameraFrame)
		{
			return;
		}

		if (MonoSingleton<CrainManipulation>.Instance.CanUse)
		{
			return;
		}

		if (IsGrounded() || vehicleController.Speed < 5.5f)
		{
			if (isInside && !candrive)
			{
				Disable();
				return;
			}
		}


		if (isGrounded1)
		{
			StartCoroutine(WaitUntilGrounded());
		}
	}

	/// <summary>
	/// Exit requested by the crane. It skips the crane guards and uses a lower speed threshold of
	/// 0.5.
	/// </summary>
	public void disableRoverFromCrane()
	{
		RoverChair.transform.localPosition = roverChairBasePos;
		if (IsGrounded() || vehicleController.Speed < 0.5f)
		{
			if (isInside && !candrive)
			{
				Disable();
				return;
			}
		}

		if (isGrounded1)
		{
			StartCoroutine(WaitUntilGrounded());
		}
	}

	/// <summary>
	/// Full exit. It stops the music, resets lights, cameras and sound and unsubscribes cancel,
	/// then runs the shared exit before moving the player to playerGetOut. It restores the saved
	/// camera and mouse-look targets and hides the seated objects.
	/// </summary>
	private void Disable()
	{
		FinishPlayingMusic();

		MonoSingleton<RGBcontroller>.Instance.CurrentLightMode = CurrentLightMode.None;
		MonoSingleton<RGBcontroller>.Instance.LightAllDevicesWithLastColors();
		UltimateSurvivalMod.GameControllerSecond.backpackGUI.resetAllPValues();

		RoverChair.transform.localPosition = roverChairBasePos;

		CrainManipulation.Instance.RPC.disableCraneCameraForce();

		CameraBlend.instance.ResetBlend(true);

		MonoSingleton<SoundManager>.Instance.UnMute(MonoSingleton<SoundManager>.Instance.playerMixer);

		UltimateSurvivalMod.GameControllerSecond.cameraTypeToggler.TPPCameraScript.ResetToPlayerCameraMode();
		CameraTypeToggler.OnCameraChange -= CameraChange;
#pragma warning disable CS0618
		PlayerInputHandler.OnCancel -= disableRover;
#pragma warning restore CS0618

		disableRoverBase();

		if (OnDisable != null)
			OnDisable.Invoke();

		// The player is reparented to the root and placed at the exit point with a fixed yaw of
		// -90.
		GameController.LocalPlayer.transform.parent = transform.root;
		GameController.LocalPlayer.transform.position = playerGetOut.position;
		GameController.LocalPlayer.transform.localRotation = Quaternion.Euler(new Vector3(0, -90f, 0));
		MouseLook.Instance.TransformToKeep = transformToKeepMouseLookOriginal;

		GameObject camera = UltimateSurvivalMod.GameControllerSecond.cameraTypeToggler.FPPCamera;
		camera.transform.parent = cameraParentOriginal;
		camera.transform.localPosition = positionCameraOriginal;
		GameController.LocalPlayer.gameObject.GetComponent<ChangeWhenUsingVehicles>().enableThings();
		// Both scales are reset to 1 after the camera returns to its parent.
		camera.transform.parent.localScale = new Vector3(1f, 1f, 1f);
		camera.transform.localScale = new Vector3(1f, 1f, 1f);

		for (int i = 0; i < ToControll.Length; i++)
		{
			ToControll[i].SetActive(false);
		}

		actorObj.SetActive(false);
		MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.RaycastManager.enabled = true;
		// Interior lights turn on from hour 17 to hour 6 inclusive. Hour 18 turns them on and hour
		// 7 leaves them off.
		if (UltimateSurvivalMod.GameControllerSecond.unistorm.Hour >= 17 ||
			UltimateSurvivalMod.GameControllerSecond.unistorm.Hour < 7)
		{
			CrainManipulation.Instance.RPC.enableInteriorLights();
		}

		if (GameController.LocalPlayer.GetComponent<CameraTypeToggler>().cameraType == CameraTypeToggler.CameraType.FPP)
		{
			CrainManipulation.Instance.RPC.makeBeamBigger();
		}

		RepositionStatus();
	}

	/// <summary>
	/// Clears isGrounded1 while waiting. The loop stops on ground or after 30 polls of 0.1 s, then
	/// retries the exit.
	/// </summary>
	private IEnumerator WaitUntilGrounded()
	{
		isGrounded1 = false;
		float maxtime = 3;
		do
		{
			yield return new WaitForSeconds(0.1f);
			maxtime -= 0.1f;
		} while (!IsGrounded() && maxtime > 0);
		isGrounded1 = true;
		disableRover();
	}

	/// <summary>
	/// Second exit step, run 0.1 s after disableRoverBase. It disables the crane and parks both
	/// rigidbodies.
	/// </summary>
	private void NestStepDisable()
	{
		Crain.Enable = false;
		Crain.CanUse = false;
		ChangeIsKinematic(true);
		StartCoroutine(WihoutItBug());
	}

	/// <summary>
	/// After 0.5 s it unblocks the pause menu, starts a camera blend unless one is already running,
	/// and allows entry again.
	/// </summary>
	private IEnumerator WihoutItBug()
	{
		yield return new WaitForSeconds(0.5f);
		MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.PauseMenuManager.Blocked = false;
		if (!CameraBlend.instance.Proceed)
			CameraBlend.instance.Init(false, null, 0.5f);
		candrive = true;
	}

	/// <summary>
	/// Needs the base check and a trailer ray to pass. The ray starts 1 unit behind and half a unit
	/// above the trailer pivot and casts 0.5 down, reaching pivot height on the default and
	/// MapMagic layers.
	/// </summary>
	public override bool IsGrounded()
	{
		return base.IsGrounded() && Physics.Raycast(trailer.transform.position - trailer.transform.forward - -trailer.transform.up / 2,
			-trailer.transform.up, 0.5f, (1 << Values.LayerValue.DEFAULT) | (1 << Values.LayerValue.MAPMAGIC));
	}

	public void tryChangeTrailerStatus()
	{
		trailer.GetComponent<Trailer>().TryChangeStatus();
	}

	/// <summary>
	/// Enables or disables all collected child colliders to match the board state.
	/// </summary>
	public void OnBoardInitialized(bool isInitialized)
	{
		foreach (var collider in activateCollider)
		{
			collider.enabled = isInitialized;
		}
	}

	/// <summary>
	/// Blocks entry only when the player is outside. A seated player keeps candrive false anyway.
	/// </summary>
	public void PrepareForCampaigne()
	{
		isPreparedForCampaigne = true;
		if (!isInside)
		{
			candrive = false;
		}
	}

	/// <summary>
	/// Restores entry permission unless the player is seated.
	/// </summary>
	public void UnlockInteraction()
	{
		if (isInside)
		{
			return;
		}
		candrive = true;
	}

	/// <summary>
	/// Ends the campaign hold. If the player is already seated, startUseBase runs again to unpark
	/// and wake the trailer.
	/// </summary>
	public void UnlockDrive()
	{
		isPreparedForCampaigne = false;
		CrainManipulation.Instance.RPC.removeAllErrorNotification();

		if (isInside)
		{
			startUseBase(GameController.LocalPlayer);
		}
	}

	/// <summary>
	/// Runs trailer joint handling, battery drain, the low-battery check and trailer attach input
	/// every frame, in that order.
	/// </summary>
	private void Update()
	{
		LockTrailer();
		UseEnergy();
		CheckLowBatteryMessages();
		ChangeTrailer();
	}

	/// <summary>
	/// Drain scales with throttle and frame time. At full throttle with a 0.02 s frame, it removes
	/// 0.02 × 0.083333336, or about 0.00167. With zero throttle nothing is drained.
	/// </summary>
	public override void UseEnergy()
	{
		valueToChange = Time.deltaTime * vehicleController.input.Throttle;
		valueToChange *= 0.083333336f;
		batteryController.UnChargeBattery(valueToChange);
	}

	public void CheckLowBatteryMessages()
	{
		if (IsBatteryLevelLow())
		{
			batteryController.showLowEnergyError();
		}
		else
		{
			batteryController.hideLowEnergyError();
		}
	}

	/// <summary>
	/// Any working time under 1 counts as low, whatever the base check says.
	/// </summary>
	protected override bool IsBatteryLevelLow()
	{
		if (batteryController.MaxBatteryWorkingTime < 1.0f)
		{
			return true;
		}
		return base.IsBatteryLevelLow();
	}

	/// <summary>
	/// Tries to attach or detach the trailer on the frame the rover input reports the button.
	/// </summary>
	public void ChangeTrailer()
	{
		if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarRover.trailerAttachDetach)
		{
			tryChangeTrailerStatus();
		}
	}

	/// <summary>
	/// The flag is consumed by LockTrailer on the next frame while the vehicle is awake.
	/// </summary>
	public void SetlockTrailerSteering(bool value)
	{
		lockTrailerSteering = value;
		lockTrailerSteeringChanged = true;
	}

	/// <summary>
	/// Adjusts the trailer joint while the vehicle is awake. Reversing narrows the joint limit to 0
	/// and raises the steer angle to 35. Driving forward again widens it back to baselimit with a
	/// steer angle of 15. If no ConfigurableJoint is found, nothing happens that frame.
	/// </summary>
	public void LockTrailer()
	{
		if (trailer)
		{
			if (!tyl)
			{
				tyl = trailer.gameObject;
			}

			if (!tyljoint)
			{
				tyljoint = tyl.GetComponent<ConfigurableJoint>();
				if (!tyljoint)
				{
					return;
				}

				baselimit = tyljoint.angularYLimit.limit;
			}

			if (vehicleController.IsAwake)
			{
				if (lockTrailerSteeringChanged)
				{
					if (changeJointRangeCor != null)
					{
						StopCoroutine(changeJointRangeCor);
					}

					changeJointRangeCor = StartCoroutine(ChangeJointRange(baselimit));
					vehicleController.steering.maximumSteerAngle = 25f;
					lockTrailerSteeringChanged = false;
				}
				if (!locked && vehicleController.input.Vertical < 0f)
				{
					if (lockTrailerSteering)
					{
						if (changeJointRangeCor != null)
						{
							StopCoroutine(changeJointRangeCor);
						}

						changeJointRangeCor = StartCoroutine(ChangeJointRange(0f));
						vehicleController.steering.maximumSteerAngle = 35f;
					}

					locked = true;
				}
				else if (locked && vehicleController.input.Vertical > 0f)
				{
					if (lockTrailerSteering)
					{
						if (changeJointRangeCor != null)
						{
							StopCoroutine(changeJointRangeCor);
						}

						changeJointRangeCor = StartCoroutine(ChangeJointRange(baselimit));
						vehicleController.steering.maximumSteerAngle = 15f;
					}
					locked = false;
				}
			}
		}
	}

	/// <summary>
	/// Ramps the limit by 5.5 per second of physics time, one step per physics update, and stops on
	/// the first step that reaches or passes the target. For example, going from 0.35 to 0 with a
	/// fixed step of 0.02 moves by 0.11 per step and stops after four steps.
	/// </summary>
	private IEnumerator ChangeJointRange(float changeTo)
	{
		softJlimit = tyljoint.angularYLimit;
		if (softJlimit.limit > changeTo)
		{
			while (softJlimit.limit > changeTo)
			{
				softJlimit.limit -= Time.fixedDeltaTime * 5.5f;
				tyljoint.angularYLimit = softJlimit;
				yield return new WaitForFixedUpdate();
			}
		}
		else
		{
			while (softJlimit.limit < changeTo)
			{
				softJlimit.limit += Time.fixedDeltaTime * 5.5f;
				tyljoint.angularYLimit = softJlimit;
				yield return new WaitForFixedUpdate();
			}
		}

		changeJointRangeCor = null;
	}
	/// <summary>
	/// Suit charging starts only when the rover battery has charge left.
	/// </summary>
	public void startChargingSuit()
	{
		if (batteryController.GetBatteryLevel() > 0.0f)
			powerDevice.forceStartChargingSuit();
	}

	/// <summary>
	/// Parking (true) happens at once: both bodies become kinematic, the idle colliders are active
	/// and any pending unpark is cancelled. Unparking (false) is deferred to a coroutine over two
	/// physics steps, so a later park request can still cancel it.
	/// </summary>
	public void ChangeIsKinematic(bool value)
	{
		if (!value)
		{
			if (changeIsKinematicCor != null)
			{
				StopCoroutine(changeIsKinematicCor);
			}

			changeIsKinematicCor = StartCoroutine(ChangeIsKinematicEnumerator());
		}
		else
		{
			if (changeIsKinematicCor != null)
			{
				StopCoroutine(changeIsKinematicCor);
			}

			vehicleController.GetComponent<Rigidbody>().isKinematic = true;
			trailer.GetComponent<Rigidbody>().isKinematic = true;
			driveColliders.SetActive(false);
			idleColliders.SetActive(true);
			foreach (var c in deactivateCollidersDuringDrive)
			{
				c.enabled = true;
			}

			carryRigidbodies.OnStopMove();
		}
	}

	/// <summary>
	/// Switches carried bodies to triggers, waits a physics step, prepares them to move and waits
	/// again. Only then are both bodies made physical, with the driving colliders active.
	/// </summary>
	private IEnumerator ChangeIsKinematicEnumerator()
	{
		carryRigidbodies.ToogleTrigger(true);

		yield return new WaitForFixedUpdate();

		carryRigidbodies.OnStartMoveTemp();

		yield return new WaitForFixedUpdate();

		vehicleController.GetComponent<Rigidbody>().isKinematic = false;
		trailer.GetComponent<Rigidbody>().isKinematic = false;
		driveColliders.SetActive(true);
		idleColliders.SetActive(false);
		foreach (var c in deactivateCollidersDuringDrive)
		{
			c.enabled = false;
		}
	}

	public Transform GetVehicleTransformForSpotty()
	{
		return transform;
	}

	/// <summary>
	/// Treats a non-kinematic rover as moving, whether or not it has any velocity.
	/// </summary>
	public bool IsVehicleMoving()
	{
		Debug.Log("=== IsVehicleMoving() : " + !VehicleRigidbody.isKinematic);
		return !VehicleRigidbody.isKinematic;
	}

	public Vector3 GetSpottyInVehiclePosition()
	{
		Transform vehicleTransform = GetVehicleTransformForSpotty();
		// Seat point for Spotty relative to this object: 1.925 forward, 3.1 to the right and 1.9
		// down.
		return vehicleTransform.position + vehicleTransform.forward * 1.925f + vehicleTransform.right * 3.1f - vehicleTransform.up * 1.9f;
	}

	public override BatteryController GetBatteryController()
	{
		return batteryController;
	}

	/// <summary>
	/// Trailer interpolation saved at the start of a world shift and restored when the shift ends.
	/// </summary>
	private RigidbodyInterpolation oldTrailerInterpolationMode;
	public float xModifier;
	public float zModifier;

	/// <summary>
	/// Interpolation is switched off on the trailer while the world shifts. OnWorldShiftedEnd puts
	/// back the saved mode.
	/// </summary>
	protected override void OnWorldShiftedStart(Vector2 shift)
	{
		base.OnWorldShiftedStart(shift);
		oldTrailerInterpolationMode = tyl.GetComponent<Rigidbody>().interpolation;
		tyl.GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.None;
	}

	protected override void OnWorldShiftedEnd(Vector2 shift)
	{
		base.OnWorldShiftedEnd(shift);
		tyl.GetComponent<Rigidbody>().interpolation = oldTrailerInterpolationMode;
	}
}
