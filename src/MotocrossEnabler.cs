/*
 * A light-vehicle enabler for the motocross bike. At start it finds the MotorcycleModule among the
 * parent vehicle controller's modules. That module then supplies the wheelie, stoppie and grounded
 * flags to the fall check, and it switches suspension animation on enable and off on disable. Each
 * vehicle update drives the chain animation while the bike is enabled, runs the fall check, uses
 * energy and shows speed. Before enabling, the bike may be moved to an empty spot and levelled.
 */
using PELLANOR.VehiclePhysics2.Modules.MotorcycleModule;
using Evlemex.OccupyMars.Scripts.Car.LightVehicles.Raycast;
using System.Collections;
using UltimateSurvival;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
[RequireComponent(typeof(MotocrossChainAnimationEnabler))]
public class MotocrossEnabler : LightVehicleEnabler {

    [SerializeField]
    private ObstacleChecker enableRaycastChecker;

    [SerializeField]
    private PositionFinder positionFinder;

    MotorcycleModule motorcycleModule;

    #region Awake & Init & Update

    protected override void Awake()
    {
        base.Awake();
        AddToLightEnablersList();
    }

    protected override IEnumerator Start()
    {
        // This looks for an exact MotorcycleModule type match. If several modules match, the last
        // one is kept, and if none matches, motorcycleModule stays null.
        foreach (var module in GetComponentInParent<PELLANOR.VehiclePhysics2.VehicleController>().moduleManager.modules)
        {
            if (module.GetType() == typeof(MotorcycleModule))
                motorcycleModule = (MotorcycleModule)module;
        }

        // The base coroutine is returned rather than started, so it runs as this Start coroutine.
        return base.Start();
    }

    public MotocrossChainAnimationEnabler ChainAnimationEnabler
    {

        get
        {
            // The component is looked up once and then cached. RequireComponent makes sure it
            // exists on this object.
            if (_motocrossChainAnimationEnabler == null)
            {
                _motocrossChainAnimationEnabler = GetComponent<MotocrossChainAnimationEnabler>();
            }
            return _motocrossChainAnimationEnabler;
        }
    }

    private MotocrossChainAnimationEnabler _motocrossChainAnimationEnabler;

    [Header("Falling from motocross specific")]

    [SerializeField]
    private float fallingAngleOnBackie;

    protected override void VehicleUpdate()
    {
        base.VehicleUpdate();
        // Chain animation is requested only while the bike is enabled. The fall check, energy use
        // and speed display run on every update.
        if (IsLightVehicleEnabled)
        {
            ChainAnimationEnabler.ActivateChainAnimation();
        }
        FallFromVehicleUpdate();
        UseEnergy();
        ShowSpeed();
    }

    protected override void BreakVehicle()
    {
        // Breaking marks the board broken at 0.4 structure HP, notifies listeners of the board
        // change, and plays an environment sound before the base break.
        brokenParticles.Play();

        BoardController.isBroken = true;
        BoardController.structureHPPercent = 0.4f;
        OnBoardStateUpdated();

        MonoSingleton<SoundManager>.Instance.PlayClip(BoardController._as, MonoSingleton<SoundManager>.Instance.envClips, 24, false);

        base.BreakVehicle();
    }

    protected override void FallFromVehicleUpdate()
    {
        base.FallFromVehicleUpdate();

        // The check compares against the previous update's velocity. On the first check there is
        // no previous value, so the current velocity is used and the deceleration term is zero.
        Vector3 currentSpeed;
        if (previousSpeed != null)
        {
            currentSpeed = previousSpeed.Value;
        }
        else
        {
            currentSpeed = VehicleRigidbody.velocity;
        }

        // This is deceleration per second. Example: a previous speed of 20, a current speed of 5
        // and a deltaTime of 0.02 give (20-5)/0.02 = 750, which triggers a fall if
        // fallAtVelocityDelta is below 750. Speeding up gives a negative value and never triggers
        // a fall.
        bool isBigVelocityDelta = ((currentSpeed.magnitude - VehicleRigidbody.velocity.magnitude) / Time.deltaTime) > fallAtVelocityDelta;
        // A tilt beyond fallAtAngle counts only when the raycast finds ground or the bike is in a
        // wheelie. A tilted bike in the air and out of a wheelie is not thrown.
        bool isUpsideDown = (Vector3.Angle(Vector3.up, isGroundedRayOrigin.up) > fallAtAngle) && (IsVehicleGroundedByRaycast() || motorcycleModule.IsWheelie);
        // A stoppie has its own angle limit, fallingAngleOnBackie, measured against the same up
        // vector.
        bool isOneWheelRotation = (Vector3.Angle(Vector3.up, isGroundedRayOrigin.up) > fallingAngleOnBackie) && motorcycleModule.IsStoppie;

        if (isBigVelocityDelta || isUpsideDown || isOneWheelRotation)
        {
            // The forced-fall handler is unsubscribed first. Collisions between the player's
            // collider and every vehicle collider are then turned off before the ragdoll is
            // launched.
            MonoSingleton<PlayerRagdollController>.Instance.OnForceRagdollFall -= OnForceRagdollFall;
            var playerCollider = GameController.LocalPlayer.GetComponent<Collider>();
            foreach (var vehicleCollider in VehicleColliders)
            {
                Physics.IgnoreCollision(playerCollider, vehicleCollider, true);
            }
            PlayRagdollCrush();
            // The ragdoll velocity is the previous speed, clamped on each axis between the minimum
            // and maximum crash vectors.
            MonoSingleton<PlayerRagdollController>.Instance.OnCrashRagdoll(new Vector3(Mathf.Clamp(currentSpeed.x, minRagdollVelocityOnCrash.x, maxRagdollVelocityOnCrash.x), Mathf.Clamp(currentSpeed.y, minRagdollVelocityOnCrash.y, maxRagdollVelocityOnCrash.y), Mathf.Clamp(currentSpeed.z, minRagdollVelocityOnCrash.z, maxRagdollVelocityOnCrash.z)));
            VehicleTeleporter.PositionAfterCrash();
        }

        // The velocity is stored for the next update's deceleration check.
        previousSpeed = VehicleRigidbody.velocity;
    }

    protected override bool IsVehicleGroundedOnActivateCarryRigidbodies()
    {
        bool isGroundedByRayCast = IsVehicleGroundedByRaycast();
        bool isGroundedByWheels = IsVehicleGroundedByWheels();

        // Either the raycast or the motorcycle module's own grounded flag is enough to count as
        // grounded.
        return isGroundedByRayCast || isGroundedByWheels;
    }

    #endregion

    #region Methods

    public override void EnableVehicle()
    {
        if (CanLightVehicleBeEnabled && IsLightVehicleEnabled == false)
        {
            // If the obstacle check finds something, the bike's parent moves to an empty spot when
            // the position finder returns one. When it returns null, the bike stays where it is.
            if (enableRaycastChecker.WasFoundObstacle())
            {

                Vector3? foundEmptySpace = positionFinder.FoundEmptySpace();
                if (foundEmptySpace != null)
                {
                    transform.parent.position = (Vector3)foundEmptySpace;
                }
            }

            RotateMotocrossOnEnable();
            base.EnableVehicle();
            // The base enable can leave the bike disabled, so suspension animation is turned on
            // only if enabling actually took effect.
            if (IsLightVehicleEnabled)
            {
                motorcycleModule.SuspensionAnimationEnabled = true;
            }
        }
    }

    public override void DisableVehicle()
    {
        base.DisableVehicle();
        // Cleanup runs only when the base call really disabled the bike. It turns suspension
        // animation off and stops the chain.
        if (IsLightVehicleEnabled == false)
        {
            motorcycleModule.SuspensionAnimationEnabled = false;
            ChainAnimationEnabler.StopChainAnimation();
        }
    }

    /// <summary>
    /// Check only if motorcycle wheels are grounded (ignoring wheelie)
    /// </summary>
    private bool IsVehicleGroundedByWheels()
    {
        return motorcycleModule.IsGrounded;
    }

    protected override IEnumerator WaitUntilVehicleIsGrounded(float maxWaitTime)
    {
        // Polls once per physics step until the raycast or the wheels report ground, or maxWaitTime passes.
        float endTime = Time.time + maxWaitTime;
        while (IsVehicleGroundedOnActivateCarryRigidbodies() == false && Time.time < endTime)
        {
            yield return new WaitForFixedUpdate();
        }
    }


    public void RotateMotocrossOnEnable()
    {

        Vector3 eulerAngles = transform.parent.transform.localEulerAngles;
        // The bike is levelled when the parent's local pitch or roll lies above 15 or below -15
        // degrees. Only its yaw is kept.
        if (eulerAngles.z > 15 ||eulerAngles.z < -15||eulerAngles.x >15||eulerAngles.x<-15)
        {
            
            transform.parent.transform.localRotation = Quaternion.Euler(0, transform.parent.transform.localEulerAngles.y, 0);
        }
    }

    #endregion

    #region Override functions

    protected override void SetVehicleInput()
    {
        // The bike uses the quad input set.
        UltimateSurvivalMod.GameControllerSecond.RewiredInput.setQuadInput();
    }

    protected override OccupyVelhicleType GetOccupyVelhicleType()
    {
        // The bike reports itself to occupation logic as a quad.
        return OccupyVelhicleType.Quad;
    }

    public override BatteryController GetBatteryController()
    {
        return batteryController;
    }

    #endregion
}
