/*
 * Runs one robot companion on top of a finite state machine. Init builds the ten state objects,
 * picks a start state by index (a saved in-vehicle state becomes its matching go-to-vehicle state,
 * already seated), registers the robot with the task panel, and starts a once-per-second stuck
 * check. UpdateBatteryLevel charges or drains the battery and returns the type of the state to
 * switch to, or null. Animation calls, speed blending, vehicle boarding and teleporting all run as
 * coroutines. They coordinate through shared flags, mainly isPlayingAnimations, isSpottyEnabled,
 * Rigidbody.isKinematic and the stored coroutine references.
 */
using Evlemex.OccupyMars;
using Evlemex.OccupyMars.ElecSubsSystem;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.UI.Notification;
using FSM.Spotty;
using FSM;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using Random = UnityEngine.Random;
using Evlemex.OccupyMars.Utils.Keys;

/// <summary>
/// Each state is built with a reference to this component, so the public properties below are how
/// states read and change the shared flags and reach the helper coroutines.
/// </summary>
public class SpottyAI : RobotTask.RobotAI {
	//ready
	public Rigidbody SpottyRigidbody { 
		get => spottyRigidbody;
		set => spottyRigidbody = value; 
	} 
	public SpottyAudio SpottyAudio { get => spottyAudio; }
	public SpottyMLAgent AgentML { get => agentML; }
	public PowerHubManager PowerHubManager { get => powerHubManager; }
	public PowerDragCable ConnectedCable { 
		get => connectedCable;
		set => connectedCable = value; 
	}
	public ConteinerInventoryPanel InventoryPanel { get => inventoryPanel; }
	public Monitor2 InventoryMonitor { get => inventoryMonitor; }
	public ContainerData ContainerData { get => containerData; }
	public GameObject PetSpottyCollider { get => petSpottyCollider; }
	public Transform DragCablePoint { get => dragCablePoint; }
	public GameObject Player { get => player; }
	public Coroutine AnimationCallCoroutine { get { return animationCallCoroutine; } }

	public StayState Stay { get => stay; }
	public FollowPlayerState FollowPlayer { get => followPlayer; }
	public MineState Mine { get => mine; }
	public PickupState Pickup { get => pickup; }
	public BringItemState BringItem { get => bringItem; }
	public RechargeState Recharge { get => recharge; }
	public GoRoverState GoRover { get => goRover; }
	public InRoverState InRover { get => inRover; }

	public GoMarsTruckState GoMarsTruck { get => goMarsTruck; }
	public InMarsTruckState InMarsTruck { get => inMarsTruck; }

	public float CurrentMoveSpeed { get => currentMoveSpeed; }
	public float StopDistance { 
		get => stopDistance;
		set => stopDistance = value; 
	}
	public bool IsPlayingAnimations { get => isPlayingAnimations; }
	public bool IsSpottyEnabled { 
		get => isSpottyEnabled;
		set => isSpottyEnabled = value; 
	}
	public bool IsBatteryDead {
		get => isBatteryDead;
		set => isBatteryDead = value;
	}
	public bool IsCharging {
		get => isCharging;
		set => isCharging = value;
	}
	public bool IsForceCharging {
		get => isForceCharging;
		set => isForceCharging = value;
	}
	public bool IsInventoryFull {
		get => isInventoryFull;
		set => isInventoryFull = value;
	}
	/// <summary>
	/// True from PlayAnimation until CallAnimationCoroutine finishes or CancelAnimationCall stops
	/// it. While true, new non-rejecting PlayAnimation requests are dropped.
	/// </summary>
	public bool IsAnimationCalled { get => animationCallCoroutine != null; }

	private bool isInitialized;
	private bool isCharging;
	private bool isForceCharging;
	private bool isBatteryLow;
	private bool isBatteryDead;
	private bool isInventoryFull;
	/// <summary>
	/// Starts true. Update returns early while it is false, and it is cleared during teleporting
	/// (via SetActiveLogic) and while leaving a vehicle.
	/// </summary>
	private bool isSpottyEnabled = true;
	private bool isPlayingAnimations;

	[Header("Spotty Components")]
	[SerializeField] Rigidbody spottyRigidbody;
	public SpottyTargetController STC;
	public SlopesSpottyController SSC;
	[SerializeField] SpottyAudio spottyAudio;
	[SerializeField] SpottyMLAgent agentML;
	[SerializeField] ConteinerInventoryPanel inventoryPanel;
	[SerializeField] Monitor2 inventoryMonitor;
	[SerializeField] GameObject petSpottyCollider;
	[SerializeField] Transform dragCablePoint;
	[SerializeField] SpotInteractions spotInteractions;
	[SerializeField] PowerHubManager powerHubManager;
	[SerializeField] SinglePowerDevice powerDevice;
	[SerializeField] ContainerData containerData;

	[NonSerialized] PowerDragCable connectedCable;
	GameObject player;

	[Header("Spotty properties")]
	[SerializeField] float fakeSpeed;
	[Header("Particle system")]
	[SerializeField] GameObject diggingFX;

	/// <summary>
	/// Last speed level accepted by SetSpeed. It is compared with each new request to detect a
	/// change of direction.
	/// </summary>
	int speedState;
	float currentAnimationSpeed;
	float currentMoveSpeed;
	/// <summary>
	/// Direction of the last accepted speed change. A request in the opposite direction forces the
	/// running blends to be replaced.
	/// </summary>
	bool isSpeedIncreasing;
	Vector3 previousPosition;
	float stopDistance;
	/// <summary>
	/// Charge rate read from the hub in IsSpottyRecharging, or 10 while force charging. It is
	/// converted to battery percent at 0.0125 per unit per second.
	/// </summary>
	float currentChargingValue;

	StayState stay;
	FollowPlayerState followPlayer;
	MineState mine;
	PickupState pickup;
	BringItemState bringItem;
	RechargeState recharge;
	GoRoverState goRover;
	InRoverState inRover;
	GoMarsTruckState goMarsTruck;
	InMarsTruckState inMarsTruck;


	int petCounter;
	/// <summary>
	/// Decremented once per second while the battery is low. When it reaches zero or below,
	/// UpdateBatteryLevel posts a warning and resets it to 15, so warnings repeat roughly every 15
	/// seconds.
	/// </summary>
	int lowBatteryPingCounter;

	Coroutine changeAnimationSpeedRef;
	Coroutine changeSpottySpeedRef;
	Coroutine animationCallCoroutine;

	[Header("Debug")]
	[SerializeField] bool isDebugGizmos = false;
	public UnityEvent unityEvent;

	private void Start()
	{
		// Init can run before Start, for example with isLoad set; this guard keeps the states from
		// being built twice.
		if (isInitialized) return;
		Init(false);
		(FSM.CurrentState as SpottyState).UpdateTaskInRobotPanel();
	}

	/// <summary>
	/// stateIndex selects the start state by its position in the dictionary's enumeration via
	/// ElementAt. An index past the last entry throws ArgumentOutOfRangeException.
	/// </summary>
	public void Init(bool isLoad, int stateIndex = 0)
	{
		player = UltimateSurvival.GameController.LocalPlayer.gameObject;

		stay = new StayState(this);
		followPlayer = new FollowPlayerState(this);
		mine = new MineState(this);
		pickup = new PickupState(this);
		bringItem = new BringItemState(this);
		recharge = new RechargeState(this);
		goRover = new GoRoverState(this);
		inRover = new InRoverState(this);
		goMarsTruck = new GoMarsTruckState(this);
		inMarsTruck = new InMarsTruckState(this);

		var states = new Dictionary<System.Type, BaseState>
		{
			{ typeof(StayState), stay },
			{ typeof(FollowPlayerState), followPlayer },
			{ typeof(MineState), mine },
			{ typeof(PickupState), pickup },
			{ typeof(BringItemState), bringItem },
			{ typeof(RechargeState), recharge },
			{ typeof(GoRoverState), goRover },
			{ typeof(InRoverState), inRover },
			{ typeof(GoMarsTruckState), goMarsTruck },
			{ typeof(InMarsTruckState), inMarsTruck },
		};
		System.Type key = states.ElementAt(stateIndex).Key;
		BaseState defaultState = states[key];
		// A saved in-vehicle state is not entered directly. The matching go state starts instead,
		// with IsJumped and IsInRover already true and the animator placed straight into the
		// seated pose.
		if (defaultState == inRover || defaultState == inMarsTruck)
		{
			if (defaultState.GetType().Equals(typeof(InRoverState)))
			{
				defaultState = goRover;
				goRover.IsJumped = true;
				goRover.IsInRover = true;
				animator.Play("Spotty|JumpPoseRoverVertical");
			}
			else if (defaultState.GetType().Equals(typeof(InMarsTruckState)))
			{
				defaultState = goMarsTruck;
				goMarsTruck.IsJumped = true;
				goMarsTruck.IsInRover = true;
				animator.Play("Spotty|JumpIntoMarsTruck");
			}
		}
		FSM.Initialize(defaultState, states);
		// Cleared after FSM.Initialize, so whatever Initialize did with this flag, the restored go
		// state begins with it false.
		if (defaultState == goRover) goRover.IsForceExit = false;
		if (defaultState == goMarsTruck) goMarsTruck.IsForceExit = false;

		// The returned robotType supplies the name used in notifications and renaming, and it is
		// removed from the panel again in OnDestroy.
		robotType = GameControllerSecond.RobotTaskPanel.AddRobot(this);

		inventoryPanel.Setup();
		// The activation message appears after 2 seconds and is skipped when loading. The stuck
		// check starts immediately and then repeats every second.
		StartCoroutine(ActivateSpotty(2.0f, isLoad));
		InvokeRepeating(nameof(UpdateEverySecond), 0, 1);

		// Seeding this value makes the first stuck check measure from the spawn position.
		previousPosition = transform.position;
		isInitialized = true;
	}

	protected override void Update()
	{
		base.Update();

        if (!isSpottyEnabled) return;

		// Petting needs the interact press, pet permission, and no animation in progress.
		// isRejectPrevCall cancels any pending call, so the excited idle replaces it with no
		// delay.
		if(spotInteractions.IsCanPet && GameControllerSecond.RewiredInput.inputVarDefault.interactDown && !isPlayingAnimations)
        {
			PlayAnimation(0, "Spotty|Idle_Axcited", isRejectPrevCall: true);
		}
	}

	private void FixedUpdate()
	{
		// Runs each physics step while a cable is held, so the plug keeps following.
		if (connectedCable != null) 
		{ 
			STC.UpdatePlugTransform(connectedCable);
		}
	}

	private void UpdateEverySecond()
	{
		if (isBatteryLow) lowBatteryPingCounter--;
		// Moving less than 0.5 units during the last second while following counts as stuck. For
		// example, 0.3 units sets IsStucked, while 0.8 clears it. When not following, IsStucked is
		// always cleared.
		if (agentML.IsFollowing)
        {
			if (Vector3.Distance(previousPosition, transform.position) < 0.5)
			{
				agentML.IsStucked = true;
			}
			else
			{
				agentML.IsStucked = false;
			}
        }
		else
        {
			agentML.IsStucked = false;

		}
		previousPosition = transform.position;
	}

	/// <summary>
	/// On a fresh spawn this posts an "active" notification after the delay, then re-enables the
	/// logic in either case.
	/// </summary>
	IEnumerator ActivateSpotty(float delay, bool isLoad)
	{
		yield return new WaitForSeconds(delay);
		
		if (!isLoad) MonoSingleton<NotificationController>.Instance.ShowMessage($"{robotType.RobotName} {Language.Get(KeyTranslation.SpottyStatus)}: {Language.Get(KeyTranslation.Active)}", Values.NotificationValue.LOW_PRIORITY, false, Color.green, InfoPanelManager.MType.Info);
        isSpottyEnabled = true;
	}

	public bool IsSpottyAvailable()
	{
		// All five conditions must hold. Any running pause animation, being airborne, or sitting
		// in either vehicle makes the robot unavailable.
		if (!isPlayingAnimations && isSpottyEnabled && SSC.IsGrounded && !goRover.IsInRover && !goMarsTruck.IsInRover) return true;
		else return false;
	}

	public void SetActiveLogic(bool active)
	{
		isSpottyEnabled = active;
		STC.enabled = active;
		SSC.enabled = active;
		powerDevice.enabled = active;
		inventoryMonitor.enabled = active;
		// Disabling this behaviour also stops its Update and FixedUpdate messages.
		base.enabled = active;
	}

	public void SetActiveModel(bool active)
	{
		// Starts at 1, so the first child stays active while every other child is hidden and
		// collisions are turned off.
		for (int i = 1; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(active);
		}
		SpottyRigidbody.detectCollisions = active;
	}


	/// <summary>
	/// Does nothing when the robot is unavailable. After the delay it waits frame by frame until
	/// the robot is outside the camera view, then hides it and glides it toward the player. It then
	/// tries random ground points around the player until one is off-camera and reachable, and
	/// finally shows the robot facing the player and targets the player.
	/// </summary>
	public IEnumerator TeleportSpottyToPlayer(float delay, float teleportRadius)
	{
		if (!IsSpottyAvailable())
        {
			yield break;
		}

		yield return new WaitForSeconds(delay);
		bool isPathReachable = false;

		bool isInCameraFOV = true;
		while (isInCameraFOV && isSpottyEnabled)
		{
			yield return null;
			isInCameraFOV = IsSpottyInCameraFOV(UltimateSurvival.GameController.WorldCamera, transform.position);
		}

		SetActiveLogic(false);
		SetActiveModel(false);

		transform.LookAt(player.transform);

		// Measured to the edge of the player view radius. For example, 36 units away with a radius
		// of 6 at fakeSpeed 5 gives a glide of at most 6 seconds.
		float distanceToPlayer = Vector3.Distance(transform.position, player.transform.position) - STC.PlayerViewRadius;
		if (fakeSpeed == 0.0f)
		{
			yield return null;
		}
		else
		{
			float targetTime = distanceToPlayer / fakeSpeed;
			for (float elapsedTime = 0.0f; elapsedTime < targetTime; elapsedTime += Time.deltaTime)
			{
				yield return null;
				// Each frame covers deltaTime/targetTime of the remaining distance, so the
				// movement slows as it nears the player. The loop ends early once
				// STC.InPlayerViewRadius is true.
				transform.position = Vector3.Lerp(transform.position, player.transform.position, Time.deltaTime / targetTime);
				if (STC.InPlayerViewRadius) break;
			}
		}


		isInCameraFOV = true;
		isPathReachable = false;
		Vector3 teleportPosition = Vector3.zero;
		// Runs once per frame until a candidate passes all checks. A Vector3.zero candidate means
		// the floor ray missed, and the robot is not moved on that try.
		while (isInCameraFOV || !isPathReachable || teleportPosition == Vector3.zero)
		{
			teleportPosition = GetRandomPositionOnCircle(teleportRadius);
			if (teleportPosition != Vector3.zero)
            {
				transform.position = teleportPosition;
			}
			isInCameraFOV = IsSpottyInCameraFOV(UltimateSurvival.GameController.WorldCamera, transform.position);
			isPathReachable = !STC.IsUnreachable(player.transform.position);
			yield return null;
		}

		transform.LookAt(player.transform);
		SetActiveModel(true);
		SetActiveLogic(true);
		STC.SetTarget(player, true);
	}

	private Vector3 GetRandomPositionOnCircle(float radius)
	{
		// The y component of a random sphere point is dropped, so the horizontal offset ranges
		// from 0 up to radius. For example, (0.6, 0.8, 0) × 10 becomes (6, 0, 0). The ray starts
		// 0.5 above the player's height and reaches 15 units down.
		Vector3 randomPosition = Random.onUnitSphere * radius;
		randomPosition.y = 0;
		randomPosition += player.transform.position;
		randomPosition.y += 0.5f;

		RaycastHit floorHit;
		if (Physics.Raycast(randomPosition, -Vector3.up, out floorHit, maxDistance: 15.0f))
		{
			return floorHit.point;
		}

		// Vector3.zero is the miss marker that the teleport loop checks for.
		return Vector3.zero;
	}

	private bool IsSpottyInCameraFOV(Camera camera, Vector3 point)
	{
		point.y += 0.5f; //larger Y position of spotty for visibility check
		Vector3 viewPos = camera.WorldToViewportPoint(point);
		// z > 0 means the point is in front of the camera, and x and y must lie strictly inside 0
		// to 1. Only this single point is tested, not the robot's bounds.
		if (viewPos.z > 0 && viewPos.x > 0 && viewPos.x < 1 && viewPos.y > 0 && viewPos.y < 1) return true;
		else return false;
	}


	/// <summary>
	/// Requires connectedCable to be set. After detaching it, forceUse is called with false on the
	/// hub's first plug, but only if that plug reports Open.
	/// </summary>
	public void DisconnectCable()
	{
		connectedCable.disconnectAutomatically();
		BasePlugSocket startPlug = powerHubManager.plugs[0];
		if (startPlug.Open)
		{
			startPlug.forceUse(GameController.LocalPlayer, false);
		}
	}

	/// <summary>
	/// While charging, the gain is rate × 0.0125 per second; at the forced rate of 10 that is
	/// 0.125% per second, or 800 seconds from empty. At 100% it returns the previous state's type,
	/// or null after a forced charge. When not charging, the battery drains until it is at or below
	/// 0.5, then clamps to 0, marks the robot dead and returns the stay state's type. A dead robot
	/// that is not charging neither drains nor recovers.
	/// </summary>
	public System.Type UpdateBatteryLevel(float powerConsumption)
    {
		isCharging = IsSpottyRecharging();
		if (isCharging || isForceCharging)
		{
			if(isForceCharging) currentChargingValue = 10;
			currentBattery += currentChargingValue * 0.0125f * Time.deltaTime;
			// Reaching full charge clears both low and dead flags, and disconnects the cable only
			// if one is held.
			if (currentBattery >= 100)
			{
				currentBattery = 100;
				isBatteryLow = false;
				isBatteryDead = false;
				if (ConnectedCable)
				{
					animator.SetBool("BatteryDead", false);
					DisconnectCable();
				}
				MonoSingleton<NotificationController>.Instance.PushConsoleMessage($"{robotType.RobotName}: <color=green>{Language.Get(KeyTranslation.SpottyBattery)} 100%</color>", Values.NotificationValue.LOW_PRIORITY, false);

				if (isForceCharging)
				{
					isForceCharging = false;
					return null;
				}
				else return FSM.PreviousState.GetType();
			}
		}
		else if (!isBatteryDead)
		{
			currentBattery -= powerConsumption * Time.deltaTime;
			if (currentBattery <= 0.5f)
			{
				currentBattery = 0;
				isBatteryLow = true;
				isBatteryDead = true;
				animator.SetBool("BatteryDead", true);
				MonoSingleton<NotificationController>.Instance.PushConsoleMessage($"{robotType.RobotName}: <color=red>{Language.Get(KeyTranslation.SpottyBattery)} 0%</color>", Values.NotificationValue.LOW_PRIORITY, false);
				return stay.GetType();
			}
		}

		// Bands: above 20 is normal, and from just above 0.5 up to 20 is low. At 0.5 or below the
		// flags are left untouched, so a dead robot stays dead until charged past 0.5.
		if (currentBattery > 20)
		{
			isBatteryLow = false;
			isBatteryDead = false;
		}
		else if (currentBattery <= 20 && currentBattery > 0.5f)
		{
			isBatteryLow = true;
			isBatteryDead = false;
		}

		Animator.SetBool("BatteryDead", isBatteryDead);

		if (isBatteryLow && !isBatteryDead)
		{
			// Warns only when low but not dead, and at most once per 15-count cycle of
			// lowBatteryPingCounter.
			if(lowBatteryPingCounter <= 0)
            {
				lowBatteryPingCounter = 15;
				MonoSingleton<NotificationController>.Instance.PushConsoleMessage($"{robotType.RobotName}: <color=yellow>{Language.Get(KeyTranslation.SpottyLowBattery)}</color>", Values.NotificationValue.LOW_PRIORITY, false);
			}
		}

		return null;
	}

	/// <summary>
	/// Reads the first cable plugged into the hub and stores it as connectedCable, or null when
	/// there is none; FixedUpdate relies on that value. The rate comes from the cable's second end,
	/// and only while it has a connected hub. A rate of zero counts as not charging.
	/// </summary>
	private bool IsSpottyRecharging()
	{
		float currentCargingValue = 0f;
		PowerDragCable containerCable = powerHubManager.pluggedDragCable[0];
		if (containerCable != null)
		{
			connectedCable = containerCable;

			PowerDragCable spottyCable = connectedCable.secondDragCable;
			if (spottyCable.connectedHub)
            {
				currentCargingValue = STC.GetPowerUnitOutCharge(spottyCable);
			}
		}
		else if (containerCable == null)
		{
			connectedCable = null;
		}

		if (currentCargingValue != 0)
		{
			currentChargingValue = currentCargingValue;
			return true;
		}
		else
		{
			currentChargingValue = 0;
			return false;
		}
	}

	/// <summary>
	/// Adds the items as a trial; when TryAddItem returns true, the added count is removed again.
	/// The result is true only if the whole amount fitted. For example, asking for 5 when 3 fit
	/// adds 3, removes 3, and returns false.
	/// </summary>
	public bool IsItemCanBeAdded(ItemData itemData, int amount)
    {
		ItemContainer container = inventoryPanel.ContainerConteiner;
		bool answer = container.TryAddItem(itemData, amount, out int added);
		if (answer)
		{
			container.RemoveItems(itemData.Name, added);
		}
		return added == amount;
	}

	/// <summary>
	/// For the given time, physics is frozen, movement stops, and the monitor and interactions are
	/// off. isPlayingAnimations blocks SetSpeed, petting and availability during this window.
	/// Afterwards movement returns to its earlier on/off value and the body becomes dynamic with
	/// continuous collision detection.
	/// </summary>
	public IEnumerator OnAnimationPauseCode(float animationTime)
	{
		isPlayingAnimations = true;

		if (SpottyRigidbody)
		{
			SpottyRigidbody.isKinematic = true;
		}

		bool isMovementEnabled = agentML.IsFollowing;
		agentML.EnableMovement(false);
		inventoryMonitor.enabled = false;
		spotInteractions.enabled = false;
		yield return new WaitForSeconds(animationTime);
		spotInteractions.enabled = true;
		inventoryMonitor.enabled = true;
		agentML.EnableMovement(isMovementEnabled);

		if (SpottyRigidbody)
		{
			SpottyRigidbody.isKinematic = false;
			SpottyRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
		}

		isPlayingAnimations = false;
	}

	/// <summary>
	/// At most one call is pending at a time. isRejectPrevCall replaces the pending call, and
	/// isForcePlay skips the availability check after the delay.
	/// </summary>
	public void PlayAnimation(float delay, string animationName, bool isRejectPrevCall = false, bool isForcePlay = false)
    {
		if (isRejectPrevCall) CancelAnimationCall();
		if (IsAnimationCalled) return;
		animationCallCoroutine = StartCoroutine(CallAnimationCoroutine(delay, animationName, isForcePlay));
	}
	private IEnumerator CallAnimationCoroutine(float delay, string animationName, bool isForcePlay)
	{
		yield return new WaitForSeconds(delay);

		if (!isForcePlay && !IsSpottyAvailable())
		{
			animationCallCoroutine = null;
			yield break;
		}
		
		animator.Play(animationName);
		// Waits one frame so a pause started by the animation can set isPlayingAnimations. The
		// slot is then held until that pause ends.
		yield return null;

		while (isPlayingAnimations)
		{
			yield return null;
		}
		animationCallCoroutine = null;
	}

	public void RefreshAnimations()
    {
		// A pending animation is dropped once the target is farther away than stopDistance.
		if (STC.DistanceToTarget > stopDistance)
        {
			CancelAnimationCall();
		}
	}

	public void CancelAnimationCall()
	{
		if(animationCallCoroutine != null)
        {
			StopCoroutine(animationCallCoroutine);
			animationCallCoroutine = null;
		}
	}

	/// <summary>
	/// Blends linearly over the duration and then sets the exact end value. A duration of zero or
	/// less applies the end value immediately. Clearing the reference tells SetSpeed this blend is
	/// idle.
	/// </summary>
	IEnumerator ChangeAnimationSpeed(float v_start, float v_end, float duration)
    {
		float elapsed = 0f;
		while (elapsed < duration)
		{
			currentAnimationSpeed = Mathf.Lerp(v_start, v_end, elapsed / duration);
			animator.SetFloat("Speed", currentAnimationSpeed);
			elapsed += Time.deltaTime;
			yield return null;
		}
		currentAnimationSpeed = v_end;
		animator.SetFloat("Speed", currentAnimationSpeed);

		changeAnimationSpeedRef = null;
	}

	/// <summary>
	/// Same blend as ChangeAnimationSpeed, applied to the movement speed.
	/// </summary>
	IEnumerator ChangeSpottySpeed(float v_start, float v_end, float duration)
	{
		float elapsed = 0f;
		while (elapsed < duration)
		{
			currentMoveSpeed = Mathf.Lerp(v_start, v_end, elapsed / duration);
			agentML.Speed = currentMoveSpeed;
			elapsed += Time.deltaTime;
			yield return null;
		}
		currentMoveSpeed = v_end;
		agentML.Speed = currentMoveSpeed;

		changeSpottySpeedRef = null;
	}

	/// <summary>
	/// Ignored during animations or when the level is unchanged. If the level changes while blends
	/// are running, the request is dropped unless it reverses direction or is forced. For example,
	/// going from 0 to 2 sets speedState to 2 at once; a call for 3 mid-blend is ignored, but a
	/// call for 1 stops both blends and restarts them toward level 1.
	/// </summary>
	public void SetSpeed(int desiredState, float animationDesiredSpeed, float moveDesiredSpeed, float timeBetweenCSandDS, bool isForceShift = false)
	{
		if (isPlayingAnimations) return;

		if (desiredState < speedState && isSpeedIncreasing == true)
        {
			isForceShift = true;
		}
		else if (desiredState > speedState && isSpeedIncreasing == false) 
		{
			isForceShift = true;		
		}

		if (speedState != desiredState)
		{
			if ((changeSpottySpeedRef == null && changeAnimationSpeedRef == null) || isForceShift)
			{
				if (isForceShift)
				{
					if (changeAnimationSpeedRef != null)
					{
						StopCoroutine(changeAnimationSpeedRef);
						changeAnimationSpeedRef = null;
					}
					if (changeSpottySpeedRef != null)
					{
						StopCoroutine(changeSpottySpeedRef);
						changeSpottySpeedRef = null;
					}
				}

				if (speedState < desiredState) isSpeedIncreasing = true;
				else isSpeedIncreasing = false;

				speedState = desiredState;

				// The blends start from the current partly blended values, so a forced shift
				// continues smoothly from mid-transition.
				float currentAnimationSpeed = this.currentAnimationSpeed;
				changeAnimationSpeedRef = StartCoroutine(ChangeAnimationSpeed(currentAnimationSpeed, animationDesiredSpeed, timeBetweenCSandDS));
				float currentSpottyMoveSpeed = currentMoveSpeed;
				changeSpottySpeedRef = StartCoroutine(ChangeSpottySpeed(currentSpottyMoveSpeed, moveDesiredSpeed, timeBetweenCSandDS));
			}
		}
	}

	public void DisplaySpottyName(TMP_InputField inputField)
	{
		// An empty name shows the placeholder and leaves the field text as it is.
		if (!String.IsNullOrEmpty(robotType.RobotName))
		{
			inputField.placeholder.gameObject.SetActive(false);
			inputField.text = robotType.RobotName;
		}
		else
		{
			inputField.placeholder.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// A name that is blank after trimming leaves the name unchanged. The panel header is updated
	/// only when this robot is the one currently selected.
	/// </summary>
	public void ApplyNewSpottyName(TMP_InputField inputField)
	{
		string trimmedInput = inputField.text.Trim();
		if (!String.IsNullOrEmpty(trimmedInput))
		{
			robotType.RobotName = trimmedInput;
			if (GameControllerSecond.RobotTaskPanel.currentRobot == robotType)
			{
				GameControllerSecond.RobotTaskPanel.robotName.text = robotType.RobotName;
			}
		}
		else
		{
			inputField.placeholder.gameObject.SetActive(true);
		}
	}

	public void RegisterDeath()
    {
		GameControllerSecond.Achievements.UnlockAchievement(Achievement.ACHIEVEMENT_CAKEISALIE);
	}

    private void OnDestroy()
    {
		if (MonoSingleton<GUIController>.Instance)
		{
			// If the shared item inspector sits under this robot's hierarchy, it is detached so it
			// is not destroyed along with the robot.
			if (MonoSingleton<GUIController>.Instance.ItemInspector.transform.root == transform)
			{
				MonoSingleton<GUIController>.Instance.ItemInspector.transform.parent = null;
			}
		}
		if (robotType != null)
		{
			GameControllerSecond.RobotTaskPanel.DeleteRobot(robotType);
		}
    }

    #region Spotty animation methods
    public void PauseCodeForAnimation(float pauseTime)
	{
		StartCoroutine(OnAnimationPauseCode(pauseTime));
	}
	public void DragCableInAnimation()
	{
		StartCoroutine(STC.ConnectCable(1.0f, 2.35f, STC.Target.GetComponent<PowerDragCable>()));
	}
	public void PickupTargetInAnimation()
	{
		StartCoroutine(STC.PickupTarget(2.3f, STC.Target.gameObject, inventoryPanel.ContainerConteiner));
	}
	public void InstanitiateDiggingFX()
	{
		// The spawn position is fixed at the moment of the call, 0.75 in front of the robot.
		StartCoroutine(InstanitiateFX(diggingFX, transform.position + transform.forward * 0.75f, 1.5f, 1.4f, 0.35f));
	}
	/// <summary>
	/// After the delay, one effect spawns every interval while elapsed &lt; time. With 1.4 and 0.35
	/// that gives spawns at 0, 0.35, 0.7 and 1.05, four in total, each destroyed after 2 seconds.
	/// </summary>
	IEnumerator InstanitiateFX(GameObject fxPrefab, Vector3 position, float delay, float time, float interval)
	{
		if (fxPrefab == null) yield break;

		yield return new WaitForSeconds(delay);

		var waitForInterval = new WaitForSeconds(interval);
		var elapsed = 0f;

		while (elapsed < time)
		{
			GameObject fxParticle = Instantiate(fxPrefab, position, Quaternion.identity);
			Destroy(fxParticle, 2);
			yield return waitForInterval;
			elapsed += interval;
		}
	}

	public void TryMineMinerals()
	{
		ItemData targetItemData = mine.TargetItemData;
		float mineRockChance = mine.MineRockChance; 
		int rocksAmount = mine.RocksAmount;

		// Succeeds with probability MineRockChance. A failed add marks the inventory full. A miss
		// retargets to a new point near a random spot within 2 units of the robot.
		if (Random.value <= mineRockChance)
		{
			var answer = inventoryPanel.ContainerConteiner.TryAddItem(targetItemData, rocksAmount);
			IsInventoryFull = !answer;
			mine.IsRocksAdded = answer;
		}
		else
        {
			Vector3 randomPointAround = Random.insideUnitSphere * 2;
			randomPointAround += transform.position;
			Vector3 newTargetPoint = STC.GetClosestPoint(randomPointAround, new string[] { "MapMagic" }, 25, 1f, 25f, true, typeof(Terrain)); 

			GameObject spottyTargetPointClone = STC.CreateSpottyTargetPoint(newTargetPoint);
			STC.SetTarget(spottyTargetPointClone, true);
		}
	}

	public void TestEventFundtion()
    {
	}

	public void GetInRover()
	{
		Debug.LogError($"=== {nameof(SpottyAI)}.{nameof(GetInRover)}");
		var vehicle = goRover.Rover;
		((RoverEnabler)vehicle).enabled = false;
		goRover.IsJumped = true;
		GetInVehicle(vehicle);
	}
	public void GetInMarsTruck()
	{
		Debug.LogError($"=== {nameof(SpottyAI)}.{nameof(GetInMarsTruck)}");
		var vehicle = goMarsTruck.Rover;
		goMarsTruck.IsJumped = true;
		GetInVehicle(vehicle);
	}

	void GetInVehicle(IVehicleEnablerSpottySupport vehicle)
	{
		vehicle.IsRobotIn = true;
		vehicle.Spotty = this;
		SSC.enabled = false;

		// Matching uses the exact runtime type, so only RoverEnabler and MarsTruckEnabler
		// themselves start a boarding move.
		if (vehicle.GetType().Equals(typeof(RoverEnabler)))
		{
			GetInRoverLerp(vehicle);
		}
		if (vehicle.GetType().Equals(typeof(MarsTruckEnabler)))
		{
			GetInMarsTruckLerp(vehicle);
		}
	}
	void GetInRoverLerp(IVehicleEnablerSpottySupport vehicle)
    {
		GetInVehicleLerp(vehicle);
	}
	void GetInMarsTruckLerp(IVehicleEnablerSpottySupport vehicle)
    {
		// The truck path turns kinematic right away, whereas the rover path turns kinematic only
		// when LerpSpottyToPoint starts after its delay.
		SpottyRigidbody.isKinematic = true;
		GetInVehicleLerp(vehicle);
	}
	void GetInVehicleLerp(IVehicleEnablerSpottySupport vehicle)
	{
		// The target position and rotation are read now, then applied after a 2.25-second delay
		// over another 2.25 seconds.
		var vehicleTransform = vehicle.GetVehicleTransformForSpotty();
		var vehicleSpottyPositionPoint = vehicle.GetSpottyInVehiclePosition();

		Quaternion targetRotation = STC.GetInRoverRotation(vehicleTransform);

		StartCoroutine(LerpSpottyToPoint(2.25f, vehicleSpottyPositionPoint, targetRotation, 2.25f));
	}

	public void AfterGetInRoverAnimation()
	{
		Debug.LogError($"=== {nameof(SpottyAI)}.{nameof(AfterGetInRoverAnimation)}()");
		goRover.IsInRover = true;
		goRover.IsForceExit = false;
		RoverEnabler roverEnabler = (RoverEnabler)goRover.Rover;
		roverEnabler.enabled = true;
	}
	public void AfterGetInMarsTruckAnimation()
	{
		Debug.LogError($"=== {nameof(SpottyAI)}.{nameof(AfterGetInMarsTruckAnimation)}()");
		goMarsTruck.IsInRover = true;
		goMarsTruck.IsForceExit = false;
	}

	/// <summary>
	/// Unparents the robot and makes the body kinematic, then moves linearly from wherever it is
	/// after the delay and snaps to the exact target at the end. The body is left kinematic.
	/// </summary>
	IEnumerator LerpSpottyToPoint(float delay, Vector3 targetPosition, Quaternion targetRotation, float duration)
	{
		yield return new WaitForSeconds(delay);

		transform.parent = null;

		if (SpottyRigidbody == null) SpottyRigidbody = GetComponent<Rigidbody>();
		SpottyRigidbody.isKinematic = true;

		Vector3 originPosition = transform.position;
		Quaternion originRotation = transform.rotation;
		for (float elapsed = 0.0f; elapsed < duration; elapsed += Time.deltaTime)
		{
			transform.position = Vector3.Lerp(originPosition, targetPosition, elapsed / duration);
			transform.rotation = Quaternion.Lerp(originRotation, targetRotation, elapsed / duration);
			yield return null;
		}
		transform.position = targetPosition;
		transform.rotation = targetRotation;
	}

	public void GetOutFromRover()
	{
		Debug.Log($"=== {nameof(SpottyAI)}.{nameof(GetOutFromRover)}()");
		
		var vehicle = inRover.Rover;
		((RoverEnabler)vehicle).enabled = false;
		GetOutFromVehicle(vehicle);
	}
	public void GetOutFromMarsTruck()
	{
		Debug.Log($"=== {nameof(SpottyAI)}.{nameof(GetOutFromMarsTruck)}()");
		
		var vehicle = InMarsTruck.Rover;
		GetOutFromVehicle(vehicle);
	}

	/// <summary>
	/// Logic stays off and the body stays kinematic until AfterGetOutVehicleAnimation restores
	/// them.
	/// </summary>
	void GetOutFromVehicle(IVehicleEnablerSpottySupport vehicle)
	{
		isForceCharging = false;
		isSpottyEnabled = false;
		transform.parent = null;

		if (SpottyRigidbody == null) SpottyRigidbody = GetComponent<Rigidbody>();
		SpottyRigidbody.isKinematic = true;

		if (vehicle.GetType().Equals(typeof(RoverEnabler)))
		{
			GetOutFromRoverLerp(vehicle);
		}
		if (vehicle.GetType().Equals(typeof(MarsTruckEnabler)))
		{
			GetOutFromMarsTruckLerp(vehicle);
		}
	}
	void GetOutFromRoverLerp(IVehicleEnablerSpottySupport vehicle)
	{
		// Steps back 0.5 units and turns around before looking for the nearest ground point. A
		// Vector3.zero result means no point was found, and no move starts.
		transform.position -= transform.forward * 0.5f;
		transform.Rotate(new Vector3(0.0f, 180.0f, 0.0f));

		Vector3 targetPosition = STC.GetClosestPoint(transform.position);

		if (targetPosition != Vector3.zero)
        {
			// The flattened direction from the landing point toward the door, turned a further
			// 180°, makes the robot face away from the door. The move waits 9.5 seconds and lasts
			// 1 second.
			Vector3 direction = vehicle.RoverDoor.transform.position - targetPosition;
			Quaternion lookRotation = Quaternion.LookRotation(new Vector3(direction.x, 0f, direction.z));
			Vector3 eulerAngles = lookRotation.eulerAngles;
			eulerAngles = new Vector3(eulerAngles.x, eulerAngles.y + 180f, eulerAngles.z);
			Quaternion targetRotation = Quaternion.Euler(eulerAngles);

			StartCoroutine(LerpSpottyToPoint(9.5f, targetPosition, targetRotation, 1));
		};
	}
	void GetOutFromMarsTruckLerp(IVehicleEnablerSpottySupport vehicle)
	{
		Debug.LogError("GetOutFromMarsTruckLerp() not implemented.");
	}

	public void AfterGetOutRoverAnimation()
	{
		Debug.Log($"=== {nameof(SpottyAI)}.{nameof(AfterGetOutRoverAnimation)}()");
		var vehicle = inRover.Rover;
		RoverEnabler roverEnabler = (RoverEnabler)vehicle;
		roverEnabler.enabled = true;
		goRover.IsInRover = false;
		goRover.IsJumped = false;
		goRover.Rover = null;
		goRover.EnterPoint = null;
		AfterGetOutVehicleAnimation(vehicle);
	}
	public void AfterGetOutMarsTruckAnimation()
	{
		Debug.Log($"=== {nameof(SpottyAI)}.{nameof(AfterGetOutMarsTruckAnimation)}()");
		// The half turn happens here in world space, since this exit path starts no move of its
		// own.
		transform.Rotate(new Vector3(0.0f, 180.0f, 0.0f), Space.World);

		var vehicle = InMarsTruck.Rover;
		goMarsTruck.IsInRover = false;
		goMarsTruck.IsJumped = false;
		goMarsTruck.Rover = null;
		goMarsTruck.EnterPoint = null;
		AfterGetOutVehicleAnimation(vehicle);
	}

	/// <summary>
	/// Undoes everything that boarding and exiting switched off, and detaches the robot from the
	/// vehicle.
	/// </summary>
	private void AfterGetOutVehicleAnimation(IVehicleEnablerSpottySupport vehicle)
	{
		isPlayingAnimations = false;
		vehicle.IsRobotIn = false;
		vehicle.Spotty = null;
		isSpottyEnabled = true;
		SSC.enabled = true;
		SpottyRigidbody.isKinematic = false;
		SpottyRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
		agentML.EnableMovement(true);
	}
	#endregion

	public void PlayPet()
	{
		petCounter++;
		// The achievement unlocks only on exactly the tenth pet; the counter keeps rising, so
		// later pets do not unlock it again.
		if (petCounter == 10)
		{
			GameControllerSecond.Achievements.UnlockAchievement(Achievement.NEW_ACHIEVEMENT_GOOD_MARTIAN);
		}
	}
}
