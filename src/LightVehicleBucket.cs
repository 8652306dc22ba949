/*
 * Runs a truck bucket that unloads its cargo through a tail gate and turns the truck's colliders
 * on or off to match its load state. The connected rover and the state context are looked up
 * lazily from a shared reference holder and cached. MarsTruckEnabler is fetched once in Start.
 * Drop and EmergencyDrop open the gate and show the unload panel before handing off to the base
 * bucket. The base's finish callback closes the gate, advances the light-vehicle state and
 * unblocks vehicle reset. Two collider routines rerun on every truck-state or player-state change,
 * reading current state rather than any event data.
 */
using Evlemex.OccupyMars.SemiTrailer;
using UltimateSurvival;
using UltimateSurvival.StateMachine;
using UltimateSurvivalMod;
using UnityEngine;

public class LightVehicleBucket : RoverBucket, ILightVehicleReference
{
    MarsTruckEnabler marsTruckEnabler;
    [SerializeField]
    private LightVehicleReferencesHolder _lightVehicleReferenceHolder;
    /// <summary>
    /// Must be assigned before ConnectedRover, LightVehicleStateContext or Start is used, since all
    /// of them read from it.
    /// </summary>
    public LightVehicleReferencesHolder LightVehicleReferenceHolder
    {
        get { return _lightVehicleReferenceHolder; }
        set { _lightVehicleReferenceHolder = value; }
    }

    [SerializeField]
    private Collider truckLoadedVehicleCollider;

    [SerializeField]
    private Collider truckRideOnCollider;

    [SerializeField]
    private Collider truckBucketFrontCollider;
    [SerializeField]
    private Collider truckBucketSideCollider;

    public override IVehiclePanelController ConnectedRover
    {
        get
        {
            // The lookup runs only while the cached field is null, so a value assigned through the
            // setter wins over the holder's reference.
            if(_connectedRover == null)
            {
                _connectedRover = LightVehicleReferenceHolder.GetReference<MarsTruckPanelController>();
            }
            if (_connectedRover == null)
            {
                throw new System.Exception("No MarsTruckPanelController found.");
            }
            // Exact type comparison: a subclass of MarsTruckPanelController also throws here, not
            // only an unrelated controller.
            if (!_connectedRover.GetType().Equals(typeof(MarsTruckPanelController))) {
                throw new System.Exception("ConnectedRover field was reassigned. Make sure it is of type MarsTruckPanelController.");
            }
            return _connectedRover;
        }
        set
        {
            base.ConnectedRover = value;
        }
    }

    private ILightVehicleStateContext _lightVehicleStateContext = null;
    private ILightVehicleStateContext LightVehicleStateContext
    {
        get
        {
            // Cached after the first successful lookup; a null result is looked up again on the
            // next access.
            if(_lightVehicleStateContext == null)
            {
                _lightVehicleStateContext = LightVehicleReferenceHolder.GetReference<ILightVehicleStateContext>();
            }
            return _lightVehicleStateContext;
        }
    }

    [SerializeField]
    private VehicleDoor bucketTailGate;

    bool massAdded = false;
    bool emergencyDroping = false;
    /// <summary>
    /// True from the start of EmergencyDrop until OnDropFinished clears it.
    /// </summary>
    public bool EmergencyDroping { get { return emergencyDroping; } }

    private void Start()
    {
        // Both handlers below depend on this reference, so Start has to run before either event
        // fires.
        marsTruckEnabler = LightVehicleReferenceHolder.GetReference<MarsTruckEnabler>();

        // Loaded truck collider
        marsTruckEnabler.OnVehicleStateChange += ActivateLoadedCollider;
        // Each collider routine listens to both sources because its result depends on the truck
        // state and on the player state together.
        GameControllerSecond.OnPlayerStateChange += ActivateLoadedCollider;

        // Ride on truck collider
        marsTruckEnabler.OnVehicleStateChange += ActivateRideOnColliders;
        GameControllerSecond.OnPlayerStateChange += ActivateRideOnColliders;
    }

    private void OnDestroy()
    {
        // Loaded truck collider
        marsTruckEnabler.OnVehicleStateChange -= ActivateLoadedCollider;
        GameControllerSecond.OnPlayerStateChange -= ActivateLoadedCollider;

        // Ride on truck collider
        marsTruckEnabler.OnVehicleStateChange -= ActivateRideOnColliders;
        GameControllerSecond.OnPlayerStateChange -= ActivateRideOnColliders;
    }

    public void SetSemiTrailerHandler(Evlemex.OccupyMars.SemiTrailer.ISemiTrailerHandler semiTrailerHandler)
    {
        this.semiTrailerHandler = semiTrailerHandler;
    }

    public override void Drop()
    {
        // Outside a drop zone the request is ignored, with no gate change or panel shown.
        if (!IsOnDropZone)
        {
            return;
        }

        // The gate is only forced when closed, so an already open gate is left as is.
        if (bucketTailGate.IsOpen == false)
        {
            bucketTailGate.forceUse(GameController.LocalPlayer, true);
        }
        ConnectedRover.SetUnloadProgressPanelActive(true);
        base.Drop();
    }
    public override void EmergencyDrop()
    {
        // Unlike Drop, this path skips the drop-zone check.
        emergencyDroping = true;
        if (bucketTailGate.IsOpen == false)
        {
            bucketTailGate.forceUse(GameController.LocalPlayer, true);
        }
        ConnectedRover.SetUnloadProgressPanelActive(true);
        base.EmergencyDrop();
    }

    protected override void OnMassAdded()
    {
        base.OnMassAdded();
        if (!LightVehicleStateContext.CurrentState.GetType().Equals(LightVehicleStateAbstract.LightVehicleState.Idle_ResourcesAttached))
        {
            LightVehicleStateContext.ChangeState();
        }
    }

    protected override void OnDropFinished()
    {
        emergencyDroping = false;
        // forceUse is the same call Drop uses to open the gate; here it runs only when the gate is
        // still open, leaving it shut after unloading.
        if (bucketTailGate.IsOpen == true)
        {
            bucketTailGate.forceUse(GameController.LocalPlayer, true);
        }
        // Advances the state context once the cargo is gone, before vehicle reset is unblocked.
        LightVehicleStateContext.ChangeState();

        if (ConnectedRover != null)
        {
            ConnectedRover.VehicleReset.Blocked = false;
        }
    }

    /// <summary>
    /// Pairs with OnDropFinished: reset is blocked here and unblocked there.
    /// </summary>
    protected override void DisableVehicleUsagePossibility()
    {
        LightVehicleStateContext.ChangeState();
        if (ConnectedRover != null)
        {
            ConnectedRover.VehicleReset.Blocked = true;
        }
    }

    protected override void AnimationOnTriggerExit()
    {
        Debug.Log("=== AnimationOnTriggerExit()");
    }

    protected override void AnimationOnDropStuff()
    {
        Debug.Log("=== AnimationOnDropStuff()");
    }

    /// <summary>
    /// An empty override, so the base class's version does not run for this bucket.
    /// </summary>
    protected override void SetKinematicParentRigidbody()
    {
    }

    /// <summary>
    /// Shows the loaded-vehicle collider only when the player is in a vehicle, the truck is in one
    /// of four states with a vehicle or resources attached, and the player's vehicle is not the
    /// MarsTruck. For example, driving a rover beside a truck in Drivable_VehicleAttached turns it
    /// on, while driving the truck itself turns it off.
    /// </summary>
    public void ActivateLoadedCollider()
    {
        LightVehicleStateAbstract marsTruckState = marsTruckEnabler.CurrentState;
        OccupyVelhicleType occupyVelhicleType = GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>().VelhicleType;


        if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle)
        {
            if (marsTruckState == marsTruckEnabler._marsTruckState_Idle_VehicleAttached ||
                marsTruckState == marsTruckEnabler._marsTruckState_Idle_ResourcesAttached ||
                marsTruckState == marsTruckEnabler._marsTruckState_Drivable_ResourcesAttached ||
                marsTruckState == marsTruckEnabler._marsTruckState_Drivable_VehicleAttached)
            {
                if (occupyVelhicleType != OccupyVelhicleType.MarsTruck)
                {
                    truckLoadedVehicleCollider.gameObject.SetActive(true);
                }
                else
                {
                    truckLoadedVehicleCollider.gameObject.SetActive(false);
                }
            }
            else
            {
                truckLoadedVehicleCollider.gameObject.SetActive(false);
            }
        }
        else
        {
            truckLoadedVehicleCollider.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same gate as the loaded collider but for the two nothing-attached states. A player in
    /// another vehicle next to an empty idle truck gets the ride-on colliders, so they are never
    /// active together with the loaded collider.
    /// </summary>
    public void ActivateRideOnColliders()
    {
        LightVehicleStateAbstract marsTruckState = marsTruckEnabler.CurrentState;
        OccupyVelhicleType occupyVelhicleType = GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>().VelhicleType;


        if (GameControllerSecond.Instance.PlayerState1 == GameControllerSecond.PlayerState.Vehicle)
        {
            if (marsTruckState == marsTruckEnabler._marsTruckState_Idle_NothingAttached ||
                marsTruckState == marsTruckEnabler._marsTruckState_Drivable_NothingAttached)
            {
                if (occupyVelhicleType != OccupyVelhicleType.MarsTruck)
                {
                    SetRideOnCollidersActive(true);
                }
                else
                {
                    SetRideOnCollidersActive(false);
                }
            }
            else
            {
                SetRideOnCollidersActive(false);
            }
        }
        else
        {
            SetRideOnCollidersActive(false);
        }
    }

    /// <summary>
    /// The ride-on, bucket front and bucket side colliders always switch together.
    /// </summary>
    private void SetRideOnCollidersActive(bool active)
    {
        truckRideOnCollider.gameObject.SetActive(active);
        truckBucketFrontCollider.gameObject.SetActive(active);
        truckBucketSideCollider.gameObject.SetActive(active);
    }
}
