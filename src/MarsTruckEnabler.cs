/*
 * Runs a Mars truck light vehicle through a state machine of seven LightVehicleStateAbstract
 * objects configured in the inspector. Enable, disable, update and break calls are forwarded to
 * the current state, whose base implementation calls back into the Do methods here. Entering or
 * exiting the truck then advances the machine with ChangeState. Each state names its successor
 * through GetNextStateType, and the States dictionary is built lazily, with each state initialised
 * with this object as its context. The class also handles doors, the hood, the tipper, the bucket
 * and the attached-vehicle panel, and it exposes positions for the Spotty robot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityStandardAssets.Vehicles.Car;
using Devdog.General.ThirdParty.UniLinq;
using UltimateSurvival.Building;
using UltimateSurvival.ScriptableObjects;
using UnityEngine;
using UltimateSurvivalMod;
using static LightVehicleStateAbstract;
using Debug = UnityEngine.Debug;
using NotificationController = Evlemex.OccupyMars.UI.Notification.NotificationController;
using Evlemex.OccupyMars.Utils.Keys;
[RequireComponent(typeof(Engine))]
[RequireComponent(typeof(MarsTruckInput))]
[RequireComponent(typeof(CarController))]
public class MarsTruckEnabler : LightVehicleEnabler, 
                                ILightVehicleStateContext, ILightVehicleReference, IVehicleEnablerSpottySupport
{
    [SerializeField] private VehicleDoor tipper;

    private bool _isRobotIn;

    [Header("Spotty robot door")]
    public Door spottyRobotDoor;

    public List<VehicleDoor> vehicleDoors;

    public Transform spottyInVehiclePosition;

    public bool IsRobotIn
    {
        get => _isRobotIn;
        set
        {
            _isRobotIn = value;
        }
    }

    public SpottyAI Spotty { get; set; }
	public UltimateSurvival.Building.Door RoverDoor { get => spottyRobotDoor; }

    public event Action OnVehicleStateChange;

    private LightVehicleBucket _bucket;
    /// <summary>
    /// Fetched once from the references holder; GetReference throws if the prefab has no bucket or
    /// has more than one.
    /// </summary>
    private LightVehicleBucket Bucket
    {
        get
        {
            if (_bucket == null) 
            { 
                _bucket = LightVehicleReferenceHolder.GetReference<LightVehicleBucket>(); 
            }
            return _bucket;
        }
    }
	
	[SerializeField]
    private InsideArea truckInsideArea;
    	
	#region States

    /// <summary>
    /// Each state object is serialized with its own enable flags; States and CurrentState read
    /// these fields.
    /// </summary>
    [Header("States")]
    public MarsTruckState_Idle_NothingAttached _marsTruckState_Idle_NothingAttached;
    public MarsTruckState_Idle_VehicleAttached _marsTruckState_Idle_VehicleAttached;
    public MarsTruckState_Idle_ResourcesAttached _marsTruckState_Idle_ResourcesAttached;
    public MarsTruckState_Drivable_NothingAttached _marsTruckState_Drivable_NothingAttached;
    public MarsTruckState_Drivable_VehicleAttached _marsTruckState_Drivable_VehicleAttached;
    public MarsTruckState_Drivable_ResourcesAttached _marsTruckState_Drivable_ResourcesAttached;
    public MarsTruckState_Unloading _marsTruckState_Unloading;

    private Dictionary<LightVehicleState, LightVehicleStateAbstract> _states;

    public Dictionary<LightVehicleState, LightVehicleStateAbstract> States
    {
        get
        {
            void AddToDictionary(Dictionary<LightVehicleState, LightVehicleStateAbstract> dictionary, LightVehicleStateAbstract element)
            {
                dictionary.Add(element.GetType(), element);
            }

            // Built on first access. Each state is keyed by the value of its own GetType, so two
            // states reporting the same value make Dictionary.Add throw. After adding, every state
            // receives this enabler as its context and must have exactly as many enable flags as
            // GameObjectSetsToEnable has sets.
            if(_states == null)
            {
                _states = new Dictionary<LightVehicleState, LightVehicleStateAbstract>();
                AddToDictionary(_states, _marsTruckState_Idle_NothingAttached);
                AddToDictionary(_states, _marsTruckState_Idle_VehicleAttached);
                AddToDictionary(_states, _marsTruckState_Idle_ResourcesAttached);
                AddToDictionary(_states, _marsTruckState_Drivable_NothingAttached);
                AddToDictionary(_states, _marsTruckState_Drivable_VehicleAttached);
                AddToDictionary(_states, _marsTruckState_Drivable_ResourcesAttached);
                AddToDictionary(_states, _marsTruckState_Unloading);

                foreach (var state in _states)
                {
                    state.Value.Init(this);
                    state.Value.CheckEnableObjectSets(GameObjectSetsToEnable);
                }
            }
            return _states;
        }
    }

    private LightVehicleStateAbstract _currentState;

    public LightVehicleStateAbstract CurrentState
    {
        get
        {
            // On first read the truck falls back to Idle_NothingAttached and enters it, which
            // applies that state's object sets. This can happen before States has been built, so
            // Init is called here as well.
            if (_currentState == null)
            {
                _currentState = _marsTruckState_Idle_NothingAttached;
                _currentState.Init(this);
                _currentState.EnterState();
            }
            return _currentState;
        }
        set => _currentState = value;
    }

    /// <summary>
    /// Index i here pairs with index i in every state's enable flags; EnterState activates or
    /// deactivates set i according to that flag.
    /// </summary>
    [SerializeField] private ObjectsArray[] _gameObjectSetsToEnable;

    public ObjectsArray[] GameObjectSetsToEnable => _gameObjectSetsToEnable;

    #endregion

    public void SetStateOnLoad(int _stateFromLoad)
    {
        // The saved int is cast straight to the enum, and only the three idle states pass. For
        // example, 3 maps to Drivable_NothingAttached and throws. The previous state gets no
        // ExitState call here.
        var state = (LightVehicleState)_stateFromLoad;
        switch (state)
        {
            case LightVehicleState.Idle_NothingAttached:
            case LightVehicleState.Idle_ResourcesAttached:
            case LightVehicleState.Idle_VehicleAttached:
                break;
            default:
                throw new Exception($"MarsTruck state is not supposed to have a value of {state} on load. " +
                                           "See the state diagram for more details.");
        }
        CurrentState = States[state];
        CurrentState.EnterState();

        OnVehicleStateChange?.Invoke();

        Debug.Log($"=== MarsTruck state after laod: {_currentState}");
    }

    public void ChangeState()
    {
        // Asks the current state for its successor and rejects a move to the same state or to a
        // state missing from the dictionary. It then runs ExitState on the old state before
        // EnterState on the new one and notifies listeners. For example, Drivable_NothingAttached
        // moves to Idle_NothingAttached.
        var nextState = CurrentState.GetNextStateType();
        if (nextState.Equals(CurrentState.GetType()))
        {
            throw new Exception($"Cannot change to the same state {nextState}");
        }
        if (!States.ContainsKey(nextState))
        {
            throw new Exception($"{nextState} is not in the Dictionary.");
        }
        var newState = States[nextState];
        CurrentState.ExitState();
        CurrentState = newState;
        CurrentState.EnterState();

        OnVehicleStateChange?.Invoke();

        Debug.Log($"LightVehicle state was changed to {CurrentState.GetType()}");
    }

    protected override IEnumerator Start()
    {
        // The current state's object sets are applied before base Start runs, and the hood is
        // forced open only after base Start finishes.
        CurrentState.EnterState();
        yield return base.Start();

        ForceChangeHoodState(true);
    }

    protected override void Awake()
    {
        base.Awake();
        AddToLightEnablersList();
    }

    public void ForceChangeHoodState(bool isOpen)
    {
        // Returns early when the opener is already on the requested side or already rotating
        // toward it. For isOpen true, an idle open hood (processRotate false, isOpen true) or one
        // rotating from closed (true, false) is left alone. Otherwise the opener is reset to the
        // opposite, idle position before ManageDoor is called.
        if ((isOpen && hood.DoorOpener.processRotate != hood.DoorOpener.isOpen) ||
            (!isOpen && hood.DoorOpener.processRotate == hood.DoorOpener.isOpen))
        {
            return;
        }

        hood.DoorOpener.processRotate = false;
        hood.DoorOpener.isOpen = !isOpen;

        hood.ManageDoor(true);
    }

    public bool IsDriving()
    {
        return isInside;
    }

    public bool VehicleAttached()
    {
        return ThisLightVehicleAttachmentHolder.HasAttachedVehicle();
    }

    public bool ResourcesAttached()
    {
        return !Bucket.IsEmpty();
    }

    public void OnAttachedVehicleChanged(bool isCalledFromLoad)
    {
        // When called during loading, no state change is made and only the panel is refreshed.
        if (!isCalledFromLoad)
        {
            ChangeState();
        }
        RefreshAttachedVehicleUI();
    }

    /// <summary>
    /// Refreshes free to use UI.
    /// </summary>
    private void RefreshAttachedVehicleUI()
    {
        var hasAttachedVehicle = VehicleAttached();
        
        // Only the first attached vehicle's vitals are shown; with nothing attached, the panel
        // receives false and null.
        var firstAttachedVehicleReferencesHolder = hasAttachedVehicle ? 
            ThisLightVehicleAttachmentHolder.AttachedVehiclesReferenesHolders.FirstOrDefault() : null;

        var vehicleUnitVitals = firstAttachedVehicleReferencesHolder == null ? 
            null : 
            firstAttachedVehicleReferencesHolder.GetReference<VehicleUnitVitals>();

        LightVehicleReferenceHolder.GetReference<MarsTruckPanelController>().OnAttachedVehicleChanged(hasAttachedVehicle, vehicleUnitVitals);
    }

    /// <summary>
    /// Runs before enabling: every door reporting IsOpen is force-used on behalf of the local
    /// player.
    /// </summary>
    private void CloseDoors()
    {
        foreach (var door in vehicleDoors)
        {
            if (door.IsOpen)
            {
                door.forceUse(GameController.LocalPlayer, true);
            }
        }
    }

    /// <summary>
    /// Runs before disabling: only doors flagged OpenOnExit that are not already open get
    /// SetRotationAfterLoad(true).
    /// </summary>
    private void OpenDoorsOnExit()
    {
        foreach (var door in vehicleDoors)
        {
            if (door.OpenOnExit && !door.IsOpen)
            {
                door.SetRotationAfterLoad(true);
            }
        }
    }

    #region ILightVehicleStateContext

    /// <summary>
    /// Lets states reach the vehicle's references holder through the context interface.
    /// </summary>
    public LightVehicleReferencesHolder GetReferencesHolder() => base.LightVehicleReferenceHolder;

    /// <summary>
    /// Bucket-level drop entry points for the state context; each one goes straight to the bucket.
    /// </summary>
    public void DoDrop()
    {
        Bucket.Drop();
    }

    public void DoEmergencyDrop()
    {
        Bucket.EmergencyDrop();
    }

    public void DoAttachToAnotherVehicle(LightVehicleEnabler attachToSpecifiedVehicle)
    {
        AttachToAnotherVehicle(attachToSpecifiedVehicle);
    }

    public void DoVehicleUpdate()
    {
        // Runs the base update first, then the fall check, energy use and the speed display.
        base.VehicleUpdate();
        FallFromVehicleUpdate();
        UseEnergy();
        ShowSpeed();
    }

    public void DoEnableVehicle()
    {
        CloseDoors();
        base.EnableVehicle();
    }

    public void DoDisableVehicle()
    {
        OpenDoorsOnExit();
        base.DisableVehicle();
    }

    public void DoBreakVehicle()
    {
        // Marks the board as broken at 40% structure HP, refreshes it, plays an environment clip
        // and then runs the base break.
        brokenParticles.Play();
        BoardController.isBroken = true;
        BoardController.structureHPPercent = .4f;
        OnBoardStateUpdated();
        SoundManager.Instance.PlayClip(BoardController._as, SoundManager.Instance.envClips, 24);
        base.BreakVehicle();
    }

    #endregion

    protected override void CoreDisableVehicle()
    {
        // The rigidbody is made kinematic before the base disable runs.
        SetVehicleRigidbodyKinematic(true);
        base.CoreDisableVehicle();
    }

    public override void doOnNaturalDeath()
    {
        // Before the truck dies, each attached vehicle is detached and killed too. Within one
        // holder's references, only the first component that has a LightVehicleEnabler is handled,
        // because of the break.
        if (VehicleAttached())
        {
            for (int i = 0; i < ThisLightVehicleAttachmentHolder.AttachedVehiclesReferenesHolders.Count; i++)
            {
                foreach (var component in ThisLightVehicleAttachmentHolder.AttachedVehiclesReferenesHolders[i].internalVehicleReferences)
                {
                    component.TryGetComponent<LightVehicleEnabler>(out var lightVehicleEnabler);
                    if (lightVehicleEnabler != null)
                    {
                        lightVehicleEnabler.DetachFromAnotherVehicle();
                        lightVehicleEnabler.doOnNaturalDeath();
                        break;
                    }
                }
            }
        }
        base.doOnNaturalDeath();
    }

    protected override void VehicleUpdate()
    {
        // Hands the update to the current state, then tells the helmet whether exiting is
        // currently allowed.
        CurrentState.VehicleUpdate();
        GameControllerSecond.helmetGUI.HelmetTPP.CantExitMessageGUITPP.ConditionCanExit = CanPlayerExitVehicle(false);
    }

    public override void EnableVehicle()
    {
        // Entry is refused during the post-crash delay, and also when a scanner is present and the
        // truck overlaps another vehicle. In either case the state does not change.
        if (!CanLightVehicleBeEnabled)
        {
            return;
        }

        if (lightVehicleScanner && lightVehicleScanner.DoesOverlapOtherVehicles())
        {
            NotificationController.Instance.PushConsoleMessage(Language.Get(KeyTranslation.CantEnterVehicle), Values.NotificationValue.HIGH_PRIORITY, true,
                Color.red);
            return;
        }
        // After a successful entry the order is: state-specific enable, listeners, inside-area
        // registration, then the state change.
        GameControllerSecond.helmetGUI.HelmetTPP.CantExitMessageGUITPP.ConditionInVehicle = true;
        CurrentState.EnableVehicle();
        OnVehicleEnabled?.Invoke();

        GameControllerSecond.Instance.InsideAreaController.PlayerEnterArea(truckInsideArea);

        ChangeState();
    }

    public override void DisableVehicle()
    {
        // When exit is not allowed, the helmet is told the player is trying to exit, and the state
        // stays as it is.
        if (!CanPlayerExitVehicle(true))
        {
            GameControllerSecond.helmetGUI.HelmetTPP.CantExitMessageGUITPP.ConditionTryingToExit = true;
            return;
        }
        GameControllerSecond.helmetGUI.HelmetTPP.CantExitMessageGUITPP.ConditionInVehicle = false;
        CurrentState.DisableVehicle();
        OnVehicleDisabled?.Invoke();

        GameControllerSecond.Instance.InsideAreaController.PlayerExitArea(truckInsideArea);

        ChangeState();
    }

    protected override void BreakVehicle()
    {
        CurrentState.BreakVehicle();
    }

    public override bool CanAnotherVehicleBeAttached()
    {
        return CurrentState.CanAnotherVehicleBeAttached();
    }

    protected override void SetVehicleInput()
    {
        GameControllerSecond.RewiredInput.setQuadInput();
    }

    protected override OccupyVelhicleType GetOccupyVelhicleType()
    {
        return OccupyVelhicleType.MarsTruck;
    }

    /// <summary>
    /// Returns light vehicle battery controller.
    /// </summary>
    public override BatteryController GetBatteryController()
    {
        return batteryController;
    }

    public Transform GetVehicleTransformForSpotty()
    {
        return VehicleRigidbody.transform;
    }

    public bool IsVehicleMoving()
    {
        // A non-kinematic rigidbody counts as moving, whatever its velocity.
        return !VehicleRigidbody.isKinematic;
    }

    protected override RoverBucket GetBucket()
    {
        return Bucket;
    }

    public Vector3 GetSpottyInVehiclePosition()
    {
        return spottyInVehiclePosition.position;
    }
    public void ToggleTipper(out bool openingStarted)
    {
        // The tipper is triggered through the player's event handler, and openingStarted reports
        // its IsOpen value right after that call.
        var pe = GameControllerSecond.Instance.playerInputHandler.GetComponent<PlayerEventHandler>();
        tipper.OnInteract(pe);
        openingStarted = tipper.IsOpen;
    }
}
