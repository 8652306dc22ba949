/*
 * A light-vehicle enabler for the quad. It adds a jet controller, achievement tracking, and crate
 * visuals that change when the quad rides on another vehicle. Each vehicle update copies the jet
 * state into the achievement unlocker, updates the jet or shuts it off when the battery can't
 * drive, checks for a crash, uses energy, shows speed, reads jet input, and resets the quad if its
 * height goes out of range. Attaching to another vehicle moves the crates onto a visuals holder
 * and enables a riding collider; detaching puts them back.
 */
using _01_TelsaRen.Scripts.Car;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Profiling;
using UnityStandardAssets.Vehicles.Car;

public class QuadEnabler : LightVehicleEnabler {

    #region Achivements

    [Header("Achievements")]
    [SerializeField]
    private QuadAchievementUnlocker quadAchievementUnlocker;
    #endregion

    public QuadJetController jetController;

    [Header("Quad Visuals")]
    [SerializeField]
    private GameObject cratesObject;
    [SerializeField]
    private GameObject cratesParent;
    [SerializeField]
    private GameObject cratesVisuals;
    private Vector3 cratesStartingPosition;

    [SerializeField]
    private GameObject jetVisual;

    [SerializeField]
    private Collider onTruckCollider;

    #region Awake & Init & Update

    protected override void Awake()
    {
        base.Awake();
        AddToLightEnablersList();
        // The crates' starting local position is saved so that detaching can restore it.
        cratesStartingPosition = cratesObject.transform.localPosition;
    }

    protected override System.Collections.IEnumerator Start()
    {
        // The jet is initialized before the base start. The "as" cast passes null if the screen
        // controller is not a QuadScreenController.
        jetController.Init(this, screenController as QuadScreenController);
        // The base start is launched as its own coroutine, so this Start ends at once while the
        // base start goes on.
        StartCoroutine(base.Start());

        yield break;
    }

    protected override void GenerateIdIfNotSet()
    {
        base.GenerateIdIfNotSet();
        // After the base assigns an ID, the quad's item containers get their IDs.
        LightVehicleReferenceHolder.GetReference<QuadData>().SetItemContainersIds();
    }

    protected override void VehicleUpdate()
    {
        base.VehicleUpdate();
        // Jet updates run only when a jet controller is assigned. A battery that can't drive
        // forces the jet off in the same update.
        if (jetController != null)
        {
            quadAchievementUnlocker.IsJetInstalled = jetController.isJetInstalled;
            jetController.UpdateJet();
        }
        if (!batteryController.CanDrive() && jetController != null)
        {
            jetController.DeactivateJet();
        }

        FallFromVehicleUpdate();
        UseEnergy();
        ShowSpeed();
        ProcesUserInput();
        WrongPositionForceReset();
    }

    private void WrongPositionForceReset()
    {
        // If the height is NaN, above 3000 or below -500, the quad is sent to the reset position
        // finder.
        if (float.IsNaN(transform.position.y) || transform.position.y > 3000f || transform.position.y < -500f)
        {
            VehicleReset.FindPositionVehicle();
        }

    }

    private void ProcesUserInput()
    {
        // Jet input is ignored while the circuit board is not installed or is broken.
        if (!BoardController.isInstalled || BoardController.isBroken)
        {
            return;
        }
        // While the jet input is held, the jet is activated on every update, provided it isn't
        // overheated and the battery can drive.
        if (UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarQuad.jet.Get() && !jetController.isOverheaten && batteryController.CanDrive())
        {
            jetController.ActivateJet();
        }

        // This catches the release: the input is off now but was on last time. The jet is
        // therefore deactivated once, when the input is released.
        if (!UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarQuad.jet.Get() && UltimateSurvivalMod.GameControllerSecond.RewiredInput.inputVarQuad.jet.GetLastValue()) 
        { 
            jetController.DeactivateJet(); 
        }
    }

    public void AddExternalForwardForces(float force)
    {
        // The force is applied along the quad's forward direction, using the Rigidbody's default
        // force mode.
        VehicleRigidbody.AddForce(transform.forward * force);
    }
    #endregion

    #region Methods

    protected override void BreakVehicle()
    {
        // Breaking marks the board broken at 0.4 structure HP, notifies listeners, and plays an
        // environment sound before the base break.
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

        // The previous update's velocity is used when it exists, so the first check sees zero
        // deceleration.
        Vector3 currentSpeed;
        if (previousSpeed != null)
        {
            currentSpeed = previousSpeed.Value;
        }
        else
        {
            currentSpeed = VehicleRigidbody.velocity;
        }

        // This is deceleration per second. Example: going from 10 to 4 over a 0.02 deltaTime gives
        // 300, which is compared with fallAtVelocityDelta.
        bool isBigVelocityDelta = ((currentSpeed.magnitude - VehicleRigidbody.velocity.magnitude) / Time.deltaTime) > fallAtVelocityDelta;
        bool isUpsideDown = Vector3.Angle(Vector3.up, isGroundedRayOrigin.up) > fallAtAngle;
        bool isGroundedRaycast = IsVehicleGroundedByRaycast();

        // && binds tighter than ||, so this reads as either a big deceleration, or an upside-down
        // quad that the raycast finds grounded. Unlike the motocross, there is no wheelie or
        // stoppie case.
        if (isBigVelocityDelta || isUpsideDown && isGroundedRaycast)
        {
            // The forced-fall handler is unsubscribed and player-vehicle collisions are turned
            // off. The ragdoll is then launched at the previous speed, clamped per axis, and the
            // quad is repositioned.
            MonoSingleton<PlayerRagdollController>.Instance.OnForceRagdollFall -= OnForceRagdollFall;
            var playerCollider = GameController.LocalPlayer.GetComponent<Collider>();
            foreach (var vehicleCollider in VehicleColliders)
            {
                Physics.IgnoreCollision(playerCollider, vehicleCollider, true);
            }
            PlayRagdollCrush();
            MonoSingleton<PlayerRagdollController>.Instance.OnCrashRagdoll(new Vector3(Mathf.Clamp(currentSpeed.x, minRagdollVelocityOnCrash.x, maxRagdollVelocityOnCrash.x), Mathf.Clamp(currentSpeed.y, minRagdollVelocityOnCrash.y, maxRagdollVelocityOnCrash.y), Mathf.Clamp(currentSpeed.z, minRagdollVelocityOnCrash.z, maxRagdollVelocityOnCrash.z)));
            VehicleTeleporter.PositionAfterCrash();
        }

        // The velocity is stored for the next update's comparison.
        previousSpeed = VehicleRigidbody.velocity;
    }


    #endregion

    #region Override functions

    protected override void SetVehicleInput()
    {
        UltimateSurvivalMod.GameControllerSecond.RewiredInput.setQuadInput();
        // The on-screen tip switches to the quad one while the quad is driven.
        MovmentInfo.Instance.SetProperTip(InfoTyme.QUAD);
    }

    protected override void EnableVehicleController()
    {
        base.EnableVehicleController();
        // Achievement tracking is turned on only when the player is inside.
        if (isInside)
        {
            quadAchievementUnlocker.enabled = true;
        }
    }

    public override void DisableVehicle()
    {
        // The on-foot movement tip is restored before the base disable, and the achievement
        // unlocker is turned off after it.
        MovmentInfo.Instance.SetProperTip(InfoTyme.MOVEMENT);
        base.DisableVehicle();
        quadAchievementUnlocker.enabled = false;
    }

    protected override OccupyVelhicleType GetOccupyVelhicleType()
    {
        return OccupyVelhicleType.Quad;
    }

    public override BatteryController GetBatteryController()
    {
        return batteryController;
    }

    public override void AttachToAnotherVehicle(LightVehicleEnabler attachToSpecifiedVehicle = null, bool isCalledFromLoad = false)
    {
        // Attaching stops early if attaching is not allowed, or if no attachment holder is set
        // after CheckIfCanBeAttached. It also stops when the target's enabler refuses another
        // vehicle, unless the call comes from loading.
        if (!CanBeAttachedToVehicles)
        {
            return;
        }
        CheckIfCanBeAttached(attachToSpecifiedVehicle);
        if (otheLightVehicleAttachmentHolder == null)
        {
            return;
        }
        if (!otheLightVehicleAttachmentHolder.Enabler.CanAnotherVehicleBeAttached() && !isCalledFromLoad)
        {
            return;
        }
        // The visuals switch before the base attach runs.
        SetQuadAdditionalVisuals(true);
        base.AttachToAnotherVehicle(attachToSpecifiedVehicle, isCalledFromLoad);
    }

    public override void DetachFromAnotherVehicle()
    {
        // Detaching when not attached does nothing, so the crates are left in place.
        if (!IsAttachedToAnotherVehicle)
        {
            return;
        }
        SetQuadAdditionalVisuals(false);
        base.DetachFromAnotherVehicle();
    }
    private void SetQuadAdditionalVisuals(bool attach)
    {
        if (attach)
        {
            // When attached, the crates snap to the visuals holder's origin and the riding
            // collider is enabled. When detached, they return to their parent at the saved
            // starting position with the collider off.
            cratesObject.transform.parent = cratesVisuals.transform;
            cratesObject.transform.localPosition = Vector3.zero;
            cratesObject.transform.localRotation = Quaternion.identity;
            onTruckCollider.enabled = true;
        }
        else
        {
            cratesObject.transform.parent = cratesParent.transform;
            cratesObject.transform.localPosition = cratesStartingPosition;
            cratesObject.transform.localRotation = Quaternion.identity;
            onTruckCollider.enabled = false;
        }
        // In both cases the jet visual matches whether a jet is installed.
        jetVisual.SetActive(jetController.isJetInstalled);
    }

    #endregion
}
