/*
 * Runs a drivable light vehicle: entering and leaving it, freezing and unfreezing its rigidbody
 * along with any carried bodies, its lights, and riding on another vehicle's attachment holder.
 * EnableVehicle passes its guards, blocks save/load, wakes the vehicle controller, detaches the
 * vehicle if it was attached and unfreezes the physics. DisableVehicle first checks ground
 * contact, a free exit spot and speed, then CoreDisableVehicle restores the player, camera and
 * input and tries to attach the vehicle to a holder below it. Freeze requests share one coroutine
 * slot, and most collaborators are looked up lazily through the reference holder and cached in
 * fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PELLANOR;
using PELLANOR.VehiclePhysics2;
using PELLANOR.VehiclePhysics2.Modules.SpeedLimiter;
using PELLANOR.VehiclePhysics2.Powertrain;
using Evlemex.OccupyMars.LevelGenerationSystem.ProceduralGenerators.NoneGPU;
using Evlemex.OccupyMars.Scripts.Car;
using Evlemex.OccupyMars.UI.Notification;
using Rewired;
using UltimateSurvival;
using UltimateSurvivalMod;
using UMA_Examples;
using UnityEngine;
using UnityEngine.Events;
using UnityStandardAssets.Vehicles.Car;
using Zenject;
using Evlemex.OccupyMars.Utils.Keys;

/// <summary>
/// A LightVehicleTeleporter must sit on the same object; VehicleTeleporter fetches it with
/// GetComponent, and EnableVehicle uses it to adjust position and rotation. The static enabler list
/// is shared by every instance, so IsPlayerInAnyOfTheVehicles can query all vehicles added through
/// AddToLightEnablersList.
/// </summary>
[RequireComponent(typeof(LightVehicleTeleporter))]
public class LightVehicleEnabler : BaseVehicleEnabler, ILightVehicleReference
{
    [Header("Serialization identifier")]
    public string identifier = "GameData?tag=Quad";
    [SerializeField]
    protected Evlemex.OccupyMars.Scripts.Car.VehicleScanner lightVehicleScanner;
    [SerializeField]
    private GameObject interactionsBlocker;
    [SerializeField]
    private ConvertibleAccumulatorComponent accumulatorComponent;
    [SerializeField]
    LightVehicleReferencesHolder _lightVehicleReferenceHolder;
    [SerializeField]
    protected BaseVehicleScreenController screenController;
    /// <summary>
    /// Filled on first access by BoardController; left null until then.
    /// </summary>
    private QuadBoardController _boardController;
    public QuadBatteryController batteryController;

    [SerializeField]
    private List<Collider> quadColliders;
    [Header("Visuals. Lights, particles.")]
    [SerializeField]
    protected GameObject lights;
    /// <summary>
    /// Holds the value of the last SetLights call; VehicleUpdate flips it when the lights input
    /// fires.
    /// </summary>
    public bool lightsTurnedOn;
    [SerializeField]
    protected List<ParticleSystem> dustParticles;
    [SerializeField]
    protected List<TrailRenderer> trails;
    [SerializeField]
    protected ParticleSystem brokenParticles;
    [SerializeField] protected QuadHood hood;


    /// <summary>
    /// Returns true at the first listed enabler whose isInside is set. It returns false for a null
    /// list, an empty list, or a list in which no vehicle holds the player.
    /// </summary>
    public static bool IsPlayerInAnyOfTheVehicles()
    {
        if (lightVehicleEnablers == null) return false;
        foreach (LightVehicleEnabler lightVehicleEnabler in lightVehicleEnablers)
        {
            if (lightVehicleEnabler.isInside) return true;
        }

        return false;
    }
    public bool IsDifferentialOn { get; private set; }
    /// <summary>
    /// Together with cantLeaveAlertCooldown, this limits ShowCannotExitMessage to one notification
    /// per cooldown. For example, if the message was shown at 12.0 s, the next one can appear only
    /// once Time.time passes 17.0 s.
    /// </summary>
    private float lastCantLeaveAlertTime;
    private float cantLeaveAlertCooldown = 5;
    public bool IsLightVehicleEnabled { get; private set; }
    /// <summary>
    /// Set by AttachToAnotherVehicle and cleared by DetachFromAnotherVehicle. While it is set,
    /// DisableVehicle does not make the rigidbody kinematic, and OnVehicleStopBeingUseByOtherPlayer
    /// skips the freeze coroutine.
    /// </summary>
    private bool isAttachedToAnotherVehicle;
    public GameObject quadStatus;
    [SerializeField]
    protected VehicleType vehicleType;
    /// <summary>
    /// Stopped and reset to null by both EnableVehicle and doOnNaturalDeath before they go on.
    /// </summary>
    private Coroutine isKinematicAfterTouchedGroundCor;


    [SerializeField]
    private bool breakVehicleOnFall;
    [Tooltip("Should be placed above the terrain/group platform the vehicle is placed at and its transform.up should correspond to Vector3.up when vehicle is not revolved.")]
    public Transform isGroundedRayOrigin;
    [Header("FallFromVehicle")]
    [SerializeField]
    protected bool canEject = true;
    [SerializeField]
    private float isGroundedRayDetectionDistance = 5f;
    /// <summary>
    /// The layers that the downward ray in IsVehicleGroundedByRaycast can hit.
    /// </summary>
    [SerializeField]
    private LayerMask isGroundedRayLayerMask = 4194305;
    /// <summary>
    /// Passed unchanged to PlayerVitals.ChangeHealthOnVehicleCrash when PlayRagdollCrush runs.
    /// </summary>
    [SerializeField]
    private float decreasePlayerHealthOnFall = -70;
    [SerializeField]
    protected Vector3 minRagdollVelocityOnCrash = new Vector3(-1f, 1f, -1f);
    [SerializeField]
    protected Vector3 maxRagdollVelocityOnCrash = new Vector3(1f, 1f, 1f);
    /// <summary>
    /// PlayRagdollCrush multiplies previousSpeed by this value. For example, (10, 0, 5) becomes (8,
    /// 0, 4); a null previousSpeed stays null, because the lifted operator applies.
    /// </summary>
    [SerializeField]
    private float ragdollPreviousSpeedMultiplier = 0.8f;
    [Tooltip("Velocity delta per second.")]
    [SerializeField]
    protected float fallAtVelocityDelta = 400;
    [Tooltip("Angle of slope at which the player will fall from the vehcile, if the vehicle is grounded.")]
    [SerializeField]
    protected float fallAtAngle = 50;
    /// <summary>
    /// Nullable so that "no recorded speed" can be told apart from a zero vector.
    /// ResetFallFromVehicle clears it every time the vehicle is enabled.
    /// </summary>
    protected Vector3? previousSpeed;


    [Header("ExitAtSpeed")]
    [SerializeField]
    private float minSpeedToExitVehicle = 10;


    [Header("Exit")]
    [SerializeField]
    private float darkScreenDurationOnExit = 0f;
    [SerializeField]
    private float timeToWaitBeforeShowingDarkScreenOnExit = 0.5f;
    /// <summary>
    /// Handle to the running dark-screen coroutine; DisableVehicle stops the old one before it
    /// starts a new one.
    /// </summary>
    private Coroutine fading;

    private CarryRigidbodies carryRigidbodies;
    /// <summary>
    /// Starts true so that the first CarryRigidbodies access performs the lookup. After a lookup
    /// that finds nothing it becomes false, and later accesses return null without searching again.
    /// </summary>
    private bool carryRigidbodiesFound = true;
    private CarryRigidbodiesES2_V20 carryRigidbodiesES2;

    [Header("AttachmentToOtherVehicles")]
    [SerializeField]
    
    protected bool canBeAttachedToVehicles;
    [SerializeField]
    private float attachVehicleRayLength = 100f;
    /// <summary>
    /// AttachToAnotherVehicle moves the former vehicle root here once the enabler has been
    /// reparented under the attached visuals.
    /// </summary>
    [SerializeField]
    private Vector3 hiddenVehiclePosition = new Vector3(0f, -9999f, 0f);
    /// <summary>
    /// Applied as local position to the other holder's attachedVehiclePosition in
    /// ChangeStructureOnAttach.
    /// </summary>
    [SerializeField]
    private Vector3 localPositionOnAttach = new Vector3(0f, 1.604f, -1.799f);
    /// <summary>
    /// Euler angles in degrees, turned into a Quaternion before they are assigned to the attach
    /// point.
    /// </summary>
    [SerializeField]
    private Vector3 localRotationOnAttach = new Vector3(0f, -90f, 0f);
    /// <summary>
    /// Written to the other holder's attachedVehicleSpawnPoint. DetachFromAnotherVehicle later
    /// places the vehicle root there and uses it as the reset position.
    /// </summary>
    [SerializeField]
    private Vector3 localPositionOnDetach = new Vector3(0f, 1.95f, -1.839f);
    [SerializeField]
    private Vector3 localRotationOnDeatch = new Vector3(0f, 0f, 0f);
    /// <summary>
    /// While attached, this object is parented to the other vehicle's attach point and becomes this
    /// enabler's parent. On detach it is deactivated and handed back to the original root.
    /// </summary>
    [SerializeField]
    private GameObject attachedVehicleVisualsObject;

    [SerializeField]
    private GameObject[] objectsToDisableOnAttach;

    [HideInInspector]
    public int attachedToAnotherVehicleId = -1;

    [Tooltip("Has to be manually set in inspector and correspond to the name of material with 'Emission' property.")]
    [SerializeField]
    private string rearLightsMaterialName = "MarsTruck_LightsRear";
    [Header("RearLights")]
    [Tooltip("can be left null if no rear lights needed.")]
    [SerializeField]
    private MeshRenderer rearLightsMeshRenderer;
    [Tooltip("Has to be manually set in inspector. Name of the emission float property on material under 'rearLightsMaterialName' name.")]
    [SerializeField]
    private string rearLightsMaterialEmissionPropertyName = "_Emission";
    [SerializeField]
    private float rearLightsEmissionHigh = 60f;
    /// <summary>
    /// Defaults to 0, so rear lights switched off get zero emission unless this is set in the
    /// inspector.
    /// </summary>
    [SerializeField]
    private float rearLightsEmissionLow;
    /// <summary>
    /// Updated only when a rear-lights renderer exists; without one, SwitchRearLights returns
    /// before touching it.
    /// </summary>
    public bool RearLightsOn { get; private set; }
    private Material _rearLightMaterial;

    [SerializeField]
    private string frontLightsMaterialName = "MarsTruck_LightsFront";
    [Header("FrontLights")]
    [SerializeField]
    private MeshRenderer frontLightsMeshRenderer;
    [SerializeField]
    private string frontLightsMaterialEmissionPropertyName = "_Emission";
    [SerializeField]
    private float frontLightsEmissionHigh = 18f;
    [SerializeField]
    private float frontLightsEmissionLow = 0f;
    private Material _frontLightMaterial;

    /// <summary>
    /// Upper limit, in seconds, for WaitUntilVehicleIsGrounded when a freeze is requested while the
    /// vehicle is airborne.
    /// </summary>
    [SerializeField]
    private float maxWaitTimeUntilVehicleIsGroundedOnFreeze = 10;


    [field: SerializeField]
    [field: Header("Colliders")]
    public Collider[] VehicleColliders { get; private set; }
    public ConvertibleAccumulatorComponent AccumulatorComponent => accumulatorComponent;

    /// <summary>
    /// There is no duplicate check: adding the same enabler twice lists it twice, and
    /// RemoveFromLightEnablersList removes only the first occurrence.
    /// </summary>
    protected void AddToLightEnablersList()
    {
        lightVehicleEnablers.Add(this);
        Debug.Log("=== Item added to lightVehicleEnablers list.");
    }

    private void RemoveFromLightEnablersList()
    {
        lightVehicleEnablers.Remove(this);
    }

    private static List<LightVehicleEnabler> lightVehicleEnablers = new ();

    private rVehicleComputer cachedRVehiclePowerData;
    public LightVehicleReferencesHolder LightVehicleReferenceHolder
    {
        get => _lightVehicleReferenceHolder;
        set => _lightVehicleReferenceHolder = value;
    }

    /// <summary>
    /// Reading it while it is false writes a log line, and EnableVehicle reads it as its first
    /// guard.
    /// </summary>
    public bool CanLightVehicleBeEnabled
    {
        get
        {
            if (!canLightVehicleBeEnabled) Debug.Log("=== This LightVehicle cannot be enabled at the moment.");
            return canLightVehicleBeEnabled;
        }
        set => canLightVehicleBeEnabled = value;
    }
    bool canLightVehicleBeEnabled = true;

    /// <summary>
    /// Looked up through the reference holder on first use. If the lookup returns null, it is
    /// repeated on every later access.
    /// </summary>
    public QuadBoardController BoardController
    {
        get 
        {
            if (_boardController == null) 
            {
                _boardController = LightVehicleReferenceHolder.GetReference<QuadBoardController>();
            }
            return _boardController;
        }
    }

    public QuadHood Hood => hood;

    /// <summary>
    /// Uses the optional lookup overload. Its out flag records a miss, so that a missing component
    /// is not searched for again.
    /// </summary>
    private CarryRigidbodies CarryRigidbodies
    {
        get
        {
            if (carryRigidbodies == null && carryRigidbodiesFound)
            {
                carryRigidbodies = LightVehicleReferenceHolder.GetReference<CarryRigidbodies>(true, out carryRigidbodiesFound);
            }
            
            return carryRigidbodies;
        }
    }

    public bool CanBeAttachedToVehicles => canBeAttachedToVehicles;

    /// <summary>
    /// Searches the rear renderer's materials once and caches the first exact name match. It throws
    /// if nothing matches, so callers must check that the renderer is not null first.
    /// </summary>
    private Material RearLightsMaterial
    {
        get
        {
            if (_rearLightMaterial == null)
            {
                foreach (Material material in rearLightsMeshRenderer.materials)
                {
                    if (material.name.Equals(rearLightsMaterialName))
                    {
                        _rearLightMaterial = material;
                        break;
                    }
                }
            }
            if (_rearLightMaterial == null) throw new Exception("Cannot find specified material by name.");

            return _rearLightMaterial;
        }
    }

    /// <summary>
    /// Works the same way as RearLightsMaterial, but for the front renderer and
    /// frontLightsMaterialName.
    /// </summary>
    private Material FrontLightsMaterial
    {
        get
        {
            if (_frontLightMaterial == null)
            {
                foreach (Material material in frontLightsMeshRenderer.materials)
                {
                    if (material.name.Equals(frontLightsMaterialName))
                    {
                        _frontLightMaterial = material;
                        break;
                    }
                }
            }
            if (_frontLightMaterial == null) throw new Exception("Cannot find specified material by name.");

            return _frontLightMaterial;
        }
    }

    private Rigidbody vehicleRigidbody;
    /// <summary>
    /// Taken from the vehicle controller's own GameObject, not from this enabler, and cached after
    /// the first non-null result.
    /// </summary>
    public Rigidbody VehicleRigidbody
    {
        get
        {
            if (vehicleRigidbody == null)
            {
                vehicleRigidbody = vehicleController.gameObject.GetComponent<Rigidbody>();
            }

            return vehicleRigidbody;
        }
    }

    private SpeedLimiterModule speedLimiterModule;
    /// <summary>
    /// Resolved through the vehicle controller's module manager. ShowSpeed reads its speedLimit.
    /// </summary>
    private SpeedLimiterModule SpeedLimiterModule
    {
        get 
        {
            if (speedLimiterModule == null)
            {
                speedLimiterModule = vehicleController.moduleManager.GetModule<SpeedLimiterModule>();
            }
            return speedLimiterModule;
        }
    }

    LightVehicleTeleporter lightVehicleTeleporter;
    protected LightVehicleTeleporter VehicleTeleporter
    {
        get
        {
            if (lightVehicleTeleporter == null)
            {
                lightVehicleTeleporter = GetComponent<LightVehicleTeleporter>();
            }
            return lightVehicleTeleporter;
        }
    }

    PlayerVitals playerVitalsInstance;
    /// <summary>
    /// Searches the scene with FindObjectOfType until it finds a PlayerVitals, and throws if there
    /// is none. As a result, PlayRagdollCrush fails when no PlayerVitals exists.
    /// </summary>
    private PlayerVitals PlayerVitalsInstance
    {
        get
        {
            if (playerVitalsInstance == null)
            {
                playerVitalsInstance = FindObjectOfType<PlayerVitals>();
            }
            
            if (playerVitalsInstance == null) throw new Exception("PlayerVitals not found.");

            return playerVitalsInstance;
        }
    }


    ExitVehicleObstacleDetector exitVehicleObstacleDetector;
    /// <summary>
    /// The detector that CanPlayerExitVehicle and CoreDisableVehicle ask for a free exit spot.
    /// </summary>
    private ExitVehicleObstacleDetector ExitVehicleObstacleDetectorInstance
    {
        get
        {
            if (exitVehicleObstacleDetector == null)
            {
                exitVehicleObstacleDetector = LightVehicleReferenceHolder.GetReference<ExitVehicleObstacleDetector>();
            }
            return exitVehicleObstacleDetector;
        }
    }

    /// <summary>
    /// Runs on spawn and again from repair. Lights, kinematic state, board initialisation and input
    /// happen in the first frame. Trails, ID generation, manager registration and the physics
    /// freeze wait one frame because of the yield.
    /// </summary>
    protected virtual IEnumerator Start()
    {
        SetLights(false);
        SetVehicleRigidbodyKinematic(true);
        BoardController.Init();
        SetActiveVehicleControllerInput(false);
        yield return null;
        for (int i = 0; i < trails.Count; i++)
        {
            // Trails are shown only when the player is already inside at that point.
            trails[i].gameObject.SetActive(isInside);
        }
        GenerateIdIfNotSet();
        TryRegisterInVehiclesManager();

        // freeze the vehicle to prevent selfshake after spawn
        vehicleController.vehicleNRigidbody.enabled = false;
        // Sleep follows disabling vehicleNRigidbody, and EnableVehicle reverses this with Wake.
        vehicleController.Sleep();
    }

    /// <summary>
    /// Passes the base class powerDevice and this vehicle's screen controller to the battery
    /// controller.
    /// </summary>
    public void InitBatteryController()
    {
        batteryController.Init(powerDevice, screenController);

    }

    /// <summary>
    /// A VehicleId of 0 counts as unset, and only then does the save ID manager assign one. The
    /// container data ID is generated on every call, whether or not the vehicle ID was already set.
    /// </summary>
    protected virtual void GenerateIdIfNotSet()
    {
        LightVehicleData lightVehicleData = _lightVehicleReferenceHolder.GetReference<LightVehicleData>();
        if (lightVehicleData.VehicleId == 0)
        {
            MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.GetIDAndGenerateIfNotSet(lightVehicleData);
        }
        lightVehicleData.GenerateContainerDataID();
    }

    /// <summary>
    /// Returns true whenever the vehicle was not already contained, whatever
    /// TryRegisterLightVehicle does. It returns false if the reference holder was registered
    /// before.
    /// </summary>
    private bool TryRegisterInVehiclesManager()
    {
        if (!MonoSingleton<GameControllerSecond>.Instance.VehiclesManager.ContainsLightVehicle(_lightVehicleReferenceHolder))
        {
            MonoSingleton<GameControllerSecond>.Instance.VehiclesManager.TryRegisterLightVehicle(_lightVehicleReferenceHolder);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removes the destroyed enabler from the static list, so that IsPlayerInAnyOfTheVehicles does
    /// not visit it later.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        RemoveFromLightEnablersList();

        StopVehicleUpdateCoroutine();
    }

    public void SetVehicleRigidbodyKinematic(bool isKinematic = true)
    {
        VehicleRigidbody.isKinematic = isKinematic;
    }

    Coroutine activateCarryRigidbodiesCoroutine;
    /// <summary>
    /// Stops any coroutine still in flight, so that only the most recent freeze or unfreeze request
    /// completes.
    /// </summary>
    public void SetVehicleRigidbodyKinematicCarryingRigidbodies(bool isKinematic)
    {
        if (activateCarryRigidbodiesCoroutine != null) StopCoroutine(activateCarryRigidbodiesCoroutine);
        activateCarryRigidbodiesCoroutine = StartCoroutine(ActivateCarryRigidbodies(isKinematic));
    }

    /// <summary>
    /// Airborne freeze requests first let the body fall until it touches ground or the timeout runs
    /// out. Without CarryRigidbodies, only the kinematic flag and wheel controllers switch.
    /// Unfreezing turns on the carrier's trigger and start logic over two physics steps before
    /// physics resumes, and freezing calls OnStopMove before the body turns kinematic.
    /// </summary>
    private IEnumerator ActivateCarryRigidbodies(bool isKinematic)
    {
        if (!IsVehicleGroundedOnActivateCarryRigidbodies() && isKinematic)
        {
            vehicleRigidbody.isKinematic = false;
            // Adds an acceleration equal to the body's current velocity, so it keeps moving while
            // the coroutine waits for ground contact.
            vehicleRigidbody.AddForce(VehicleRigidbody.velocity, ForceMode.Acceleration);
            yield return WaitUntilVehicleIsGrounded(maxWaitTimeUntilVehicleIsGroundedOnFreeze);
        }

        if (CarryRigidbodies == null)
        {
            SetVehicleRigidbodyKinematic(isKinematic);
            SetWheelControllersActive(!isKinematic);
            yield break;
        }

        if (!isKinematic)
        {
            // Set is kinematic false, so collision detects as quad is spawned + platform forces are activated
            CarryRigidbodies.ToogleTrigger(true);
            // Each WaitForFixedUpdate gives the physics step a chance to process the carrier
            // change before the next step.
            yield return new WaitForFixedUpdate();

            CarryRigidbodies.OnStartMoveTemp();
            yield return new WaitForFixedUpdate();
        }
        else CarryRigidbodies.OnStopMove();

        // The wheel controllers always end up in the opposite state to the kinematic flag: off
        // while frozen, on while moving.
        SetVehicleRigidbodyKinematic(isKinematic);
        SetWheelControllersActive(!isKinematic);
        activateCarryRigidbodiesCoroutine = null;
    }

    /// <summary>
    /// Waits for fixed update until is vehicle grounded. Waits not more than the max wait time.
    /// </summary>
    /// <param name="maxWaitTime"></param>
    /// <returns></returns>
    protected virtual IEnumerator WaitUntilVehicleIsGrounded(float maxWaitTime)
    {
        // The loop ends as soon as the vehicle is grounded or maxWaitTime has passed, and it
        // checks once per physics step. For example, with a limit of 10 started at 30 s, the loop
        // ends by 40 s at the latest; a limit of 0 or less returns at once.
        float startTime = Time.time;
        WaitForFixedUpdate waitForFixedUpdate = new();
        while (!IsVehicleGroundedOnActivateCarryRigidbodies() && (Time.time - startTime) < maxWaitTime)
        {
            yield return waitForFixedUpdate;
        }
    }

    /// <summary>
    /// Counts as grounded if either the controller's own check or the extra downward raycast
    /// reports ground.
    /// </summary>
    protected virtual bool IsVehicleGroundedOnActivateCarryRigidbodies()
    {
        return vehicleController.IsGrounded() || IsVehicleGroundedByRaycast();
    }

    /// <summary>
    /// Does nothing, and leaves RearLightsOn unchanged, when no rear renderer is assigned.
    /// Otherwise it writes the high or low emission value.
    /// </summary>
    public void SwitchRearLights(bool turnOn)
    {
        if (rearLightsMeshRenderer == null) return;

        RearLightsMaterial.SetFloat(rearLightsMaterialEmissionPropertyName,
        turnOn ? rearLightsEmissionHigh : rearLightsEmissionLow);
        RearLightsOn = turnOn;
    }

    /// <summary>
    /// Unlike the rear lights, this keeps no on/off flag; SetLights calls it together with the
    /// lights object.
    /// </summary>
    public void SwitchFrontLights(bool turnOn)
    {
        if (frontLightsMeshRenderer == null) return;

        FrontLightsMaterial.SetFloat(frontLightsMaterialEmissionPropertyName,
            turnOn ? frontLightsEmissionHigh : frontLightsEmissionLow);
    }

    /// <summary>
    /// Always true here. AttachToAnotherVehicle asks the target vehicle's enabler, except when
    /// loading.
    /// </summary>
    public virtual bool CanAnotherVehicleBeAttached()
    {
        return true;
    }

    /// <summary>
    /// Every update refreshes the can-exit flag silently, without a notification. With a working
    /// board, forward or backward input pulls out a connected charging cable, the lights key
    /// toggles the lights, and the rear lights stay on while the handbrake is held or the vertical
    /// input is negative.
    /// </summary>
    protected override void VehicleUpdate()
    {
        base.VehicleUpdate();

        // The check also refreshes nonObstructedExitPosition as a side effect whenever the vehicle
        // is grounded.
        GameControllerSecond.helmetGUI.HelmetTPP.CantExitMessageGUITPP.ConditionCanExit = CanPlayerExitVehicle(false);

        if (BoardController.isInstalled && !BoardController.isBroken)
        {
            if (vehicleController.input.Vertical != 0 && batteryController.IsPowerPlugConnected())
            {
                batteryController.DisconnectCable();
            }

            if (GameControllerSecond.RewiredInput.inputVarQuad.lightsDown)
            {
                SetLights(!lightsTurnedOn);
            }

            // rear lights
            if (vehicleController.input.Handbrake != 0)
            {
                SwitchRearLights(true);
            }
            else if (vehicleController.input.Vertical < 0)
            {
                SwitchRearLights(true);
            }
            else
            {
                SwitchRearLights(false);
            }
        }
    }

    /// <summary>
    /// Searches the enabler's parent object and its children, so the enabler must have a parent. It
    /// throws when no holder is found.
    /// </summary>
    public LightVehicleAttachmentHolder ThisLightVehicleAttachmentHolder
    {
        get
        {
            if (_thisLightVehicleAttachmentHolder == null)
            {
                _thisLightVehicleAttachmentHolder = transform.parent.gameObject.GetComponentInChildren<LightVehicleAttachmentHolder>();
            }
            if (_thisLightVehicleAttachmentHolder == null) throw new Exception("LightVehicleAttachmentHolder component not found.");

            return _thisLightVehicleAttachmentHolder;
        }
    }
    LightVehicleAttachmentHolder _thisLightVehicleAttachmentHolder;
    /// <summary>
    /// The target holder chosen by CheckIfCanBeAttached. It stays set after attaching, because
    /// DetachFromAnotherVehicle and the state notification read it later.
    /// </summary>
    protected LightVehicleAttachmentHolder otheLightVehicleAttachmentHolder;
    
    public bool IsAttachedToAnotherVehicle => isAttachedToAnotherVehicle;

    /// <summary>
    /// The enabler's parent and local pose at attach time; ChangeStructureOnDetach restores all
    /// three.
    /// </summary>
    private GameObject initialVehicleRoot;
    private Vector3 initialEnablerLocalPosition;
    private Quaternion initialEnablerLocalRotation;

    /// <summary>
    /// Changes parents, removes LightVehicleEnabler from  'VehicleRoot'. Returns 'VehicleRoot' transform on scucces.
    /// </summary>
    public Transform ChangeStructureOnAttach()
    {
        // Stored before reparenting, because the pose is relative to the original root, which
        // detach puts back.
        initialEnablerLocalPosition = transform.localPosition;
        initialEnablerLocalRotation = transform.localRotation;

        // Configure attachment points.
        otheLightVehicleAttachmentHolder.attachedVehiclePosition.localPosition = localPositionOnAttach;
        // The attach and spawn points are rewritten on every attach, so both depend on this
        // vehicle's serialized offsets.
        otheLightVehicleAttachmentHolder.attachedVehiclePosition.localRotation = Quaternion.Euler(localRotationOnAttach);

        otheLightVehicleAttachmentHolder.attachedVehicleSpawnPoint.localPosition = localPositionOnDetach;
        otheLightVehicleAttachmentHolder.attachedVehicleSpawnPoint.localRotation = Quaternion.Euler(localRotationOnDeatch);

        // Attach visuals.
        attachedVehicleVisualsObject.transform.parent = otheLightVehicleAttachmentHolder.attachedVehiclePosition;
        // Zeroing the local pose snaps the visuals onto the attach point.
        attachedVehicleVisualsObject.transform.localPosition = Vector3.zero;
        attachedVehicleVisualsObject.transform.localRotation = Quaternion.identity;
        attachedVehicleVisualsObject.SetActive(true);

        // Read before the enabler moves, so the returned root is the former parent. The caller can
        // then move that root away while the enabler travels with the visuals.
        initialVehicleRoot = transform.parent.gameObject;

        // Placing the enabler under the visuals makes it follow the carrying vehicle.
        transform.parent = attachedVehicleVisualsObject.transform;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        return initialVehicleRoot.transform;
    }

    /// <summary>
    /// Changes parents, removes LightVehicleEnabler from attachment points. Returns 'VehicleRoot' transform on scucces.
    /// </summary>
    public Transform ChangeStructureOnDetach()
    {
        // Dettach visuals.
        transform.parent = initialVehicleRoot.transform;
        // Calling this without an earlier attach fails, because initialVehicleRoot is only set in
        // ChangeStructureOnAttach.
        transform.localPosition = initialEnablerLocalPosition;
        transform.localRotation = initialEnablerLocalRotation;
        attachedVehicleVisualsObject.SetActive(false);
        // The visuals go back under the original root after the enabler has been moved there, and
        // are left inactive until the next attach.
        attachedVehicleVisualsObject.transform.parent = transform.parent;

        return initialVehicleRoot.transform;
    }

    /// <summary>
    /// Returns quietly when this vehicle cannot be attached, when no holder is found, or when the
    /// target refuses and this is not a load. A load skips the target's CanAnotherVehicleBeAttached
    /// check and passes the flag on to the target's state context.
    /// </summary>
    public virtual void AttachToAnotherVehicle(LightVehicleEnabler attachToSpecifiedVehicle = null, bool isCalledFromLoad = false)
    {
        if (!CanBeAttachedToVehicles) return;

        CheckIfCanBeAttached(attachToSpecifiedVehicle);
        if (otheLightVehicleAttachmentHolder == null) return;
        
        if (!otheLightVehicleAttachmentHolder.Enabler.CanAnotherVehicleBeAttached() && !isCalledFromLoad)
        {
            return;
        }
        


        // The enabler moves with the visuals, so only the returned former root is hidden away.
        var vehicleRoot = ChangeStructureOnAttach();
       
        // Set kinematic. 
        SetVehicleRigidbodyKinematic(true);

        // Set transform. Has to be after ChangeStructureOnAttach().
        vehicleRoot.position = hiddenVehiclePosition;
        // Records the carrier's VehicleId, which can be used to re-attach the vehicle to the same
        // carrier later.
        attachedToAnotherVehicleId = otheLightVehicleAttachmentHolder.LightVehicleReferenceHolder.GetReference<LightVehicleData>().VehicleId;
        // Registers this vehicle with the carrier's holder; DetachFromAnotherVehicle removes it
        // with RemoveAtachedVehicleReference.
        otheLightVehicleAttachmentHolder.AddAttachedVehicleReference(LightVehicleReferenceHolder);
        isAttachedToAnotherVehicle = true;

        // Lets the carrying vehicle's state context react to the new passenger.
        ChangeAnotherVehicleState_OnAttach_OnDetach(isCalledFromLoad);
    }

    /// <summary>
    /// Returns at once if the vehicle is not attached, so EnableVehicle can call it every time. It
    /// uses the same holder that was stored when attaching.
    /// </summary>
    public virtual void DetachFromAnotherVehicle()
    {
        if (!isAttachedToAnotherVehicle) return;

        //to spawn vehicle on the corresponding "spawnPoint" instead of another position)
        VehicleReset.ForceSetResetPosition(otheLightVehicleAttachmentHolder.attachedVehicleSpawnPoint.position,
            otheLightVehicleAttachmentHolder.attachedVehicleSpawnPoint.rotation);

        // The enabler is back under its root before that root is moved, so the whole vehicle lands
        // on the spawn point.
        var vehicleRoot = ChangeStructureOnDetach();
        
        // Set transform. Has to be after ChangeStructureOnDetach().
        vehicleRoot.position = otheLightVehicleAttachmentHolder.attachedVehicleSpawnPoint.position;
        // Position and rotation both come from the spawn point, matching the reset position set
        // just above.
        vehicleRoot.rotation = otheLightVehicleAttachmentHolder.attachedVehicleSpawnPoint.rotation;
        attachedToAnotherVehicleId = -1;
        otheLightVehicleAttachmentHolder.RemoveAtachedVehicleReference(LightVehicleReferenceHolder);
        isAttachedToAnotherVehicle = false;

        ChangeAnotherVehicleState_OnAttach_OnDetach(false);
    }

    /// <summary>
    /// The state context is optional: if the carrier's reference holder has none, nothing happens.
    /// </summary>
    private void ChangeAnotherVehicleState_OnAttach_OnDetach(bool isCalledFromLoad)
    {
        bool referenceFound;
        var lightVehicleStateContext = otheLightVehicleAttachmentHolder.Enabler.LightVehicleReferenceHolder.GetReference<ILightVehicleStateContext>(true, out referenceFound);
        if (!referenceFound) return;

        lightVehicleStateContext.OnAttachedVehicleChanged(isCalledFromLoad);
    }

    /// <summary>
    /// An explicit target supplies its holder directly. Otherwise a downward RaycastAll from this
    /// transform, with no layer mask, takes the first hit object that carries a
    /// LightVehicleAttachmentHolder.
    /// </summary>
    protected void CheckIfCanBeAttached(LightVehicleEnabler attachToSpecifiedVehicle)
    {
        if (attachToSpecifiedVehicle == null)
        {
            Ray ray = new Ray(transform.position, -Vector3.up);
            RaycastHit[] hits = Physics.RaycastAll(ray, attachVehicleRayLength);

            foreach (RaycastHit hit in hits)
            {
                otheLightVehicleAttachmentHolder =
                    hit.transform.gameObject.GetComponent<LightVehicleAttachmentHolder>();
                if (otheLightVehicleAttachmentHolder != null)
                {
                    break;
                }
            }
        }
        else
        {
            otheLightVehicleAttachmentHolder = attachToSpecifiedVehicle.ThisLightVehicleAttachmentHolder;
        }
    }

    /// <summary>
    /// Does not change physics immediately. For example, FreeFall(4) checks after 2 seconds and
    /// makes the body kinematic only if the player is not inside.
    /// </summary>
    public void FreeFall(float time)
    {
        StartCoroutine(DisableFreeFall(time));
    }

    IEnumerator DisableFreeFall(float time)
    {
        yield return new WaitForSeconds(time / 2);
        if (!isInside)
        {
            SetVehicleRigidbodyKinematic(true);
        }
    }

    /// <summary>
    /// Does nothing in this class; derived classes may override it.
    /// </summary>
    protected virtual void FallFromVehicleUpdate()
    {
    }


    /// <summary>
    /// Subscribed in EnableVehicle to the ragdoll controller's forced-fall event.
    /// </summary>
    protected void OnForceRagdollFall()
    {
        PlayRagdollCrush();
    }

    /// <summary>
    /// Unsubscribes first, so a second event cannot run the crash twice. It then ejects the player
    /// through CoreDisableVehicle, scales the stored speed, raises the fell-off event, breaks the
    /// vehicle if configured, and applies the health change.
    /// </summary>
    protected void PlayRagdollCrush()
    {
        MonoSingleton<PlayerRagdollController>.Instance.OnForceRagdollFall -= OnForceRagdollFall;
        CoreDisableVehicle();

        previousSpeed = previousSpeed * ragdollPreviousSpeedMultiplier; 

       
        MonoSingleton<GameEvents>.Instance.CallOnVehicleFellOff(vehicleType);

        if (breakVehicleOnFall) BreakVehicle();

        PlayerVitalsInstance.ChangeHealthOnVehicleCrash(decreasePlayerHealthOnFall);
    }

    private void ResetFallFromVehicle()
    {
        previousSpeed = null;
    }


    /// <summary>
    /// The ray starts at isGroundedRayOrigin and points down in world space, regardless of vehicle
    /// tilt. Its length is isGroundedRayDetectionDistance and it is filtered by the layer mask.
    /// </summary>
    protected virtual bool IsVehicleGroundedByRaycast()
    {
        return Physics.Raycast(new Ray(isGroundedRayOrigin.position, Vector3.down), isGroundedRayDetectionDistance, isGroundedRayLayerMask);
    }

    /// <summary>
    /// Marks the vehicle destroyed and hides the controller object before DisableVehicle. It then
    /// stops the ground coroutine, cuts input, sets the screen to speed 0 with a limit of 100, and
    /// raises the destroyed event.
    /// </summary>
    public override void doOnNaturalDeath()
    {
        base.doOnNaturalDeath();
        isDestroyed = true;
        vehicleController.gameObject.SetActive(false);
        DisableVehicle();

        if (isKinematicAfterTouchedGroundCor != null)
        {
            StopCoroutine(isKinematicAfterTouchedGroundCor);
            isKinematicAfterTouchedGroundCor = null;
        }
        SetActiveVehicleControllerInput(false);

        screenController.OnSpeedChange(0, 100);

        MonoSingleton<GameEvents>.Instance.CallOnVehicleDestroyed(vehicleType);
    }

    /// <summary>
    /// Reactivates the controller and clears the destroyed flag. Health is first set silently to
    /// 0.01, then a change carrying m_MaxHealth is requested. Objects left after destruction are
    /// destroyed and the list is cleared, and Start runs again as a coroutine to redo the spawn
    /// setup.
    /// </summary>
    public override void repair(RoverRepairer RR)
    {
        vehicleController.gameObject.SetActive(true);
        isDestroyed = false;
        var unitVitals = GetComponentInParent<UnitVitals>();
        unitVitals.Entity.Health.SetAndDontUpdate(0.01f);
        unitVitals.Try_ChangeHealth(GameControllerSecond.MemoryBuffer.HealthEventData.Set(unitVitals.m_MaxHealth), EntityEventHandler.DamageType.Intentional, true);
        unitVitals.GetComponent<EntityDeathHandler>().setIsDestroyed(false);

        foreach (var elem in trashAfterDestroy)
        {
            Destroy(elem);
        }

        StartCoroutine(Start());
        trashAfterDestroy.Clear();
    }



    /// <summary>
    /// Places the status object 8 units above the enabler with a 90 degree pitch, keeping its yaw
    /// and roll. For example, an enabler at (10, 2, 5) puts it at (10, 10, 5).
    /// </summary>
    [ContextMenu("RepositionStatus")]
    public void RepositionStatus()
    {
        quadStatus.transform.position = new Vector3(transform.position.x, transform.position.y + 8, transform.position.z);
        quadStatus.transform.rotation = Quaternion.Euler(new Vector3(90, quadStatus.transform.eulerAngles.y, quadStatus.transform.eulerAngles.z));

    }

    /// <summary>
    /// Keeps the lights object, the screen indicator, the flag and the front emission in step. The
    /// rear lights are handled separately by SwitchRearLights.
    /// </summary>
    public void SetLights(bool turnOn)
    {
        lights.SetActive(turnOn);
        screenController.OnLightsChange(turnOn);
        lightsTurnedOn = turnOn;
        SwitchFrontLights(turnOn);
    }

    /// <summary>
    /// Both values are scaled by the display multiplier and then truncated to int. For example, 5.9
    /// times 3.6 gives 21.24, which is shown as 21.
    /// </summary>
    protected void ShowSpeed()
    {
        float speed = vehicleController.Speed;
        float speedLimit = SpeedLimiterModule.speedLimit;
        float displaySpeedMultiplier = PELLANOR.VehiclePhysics2.Vehicle.displaySpeedMultiplier;
        screenController.OnSpeedChange((int)(speed * displaySpeedMultiplier), (int)(speedLimit * displaySpeedMultiplier));
    }

    /// <summary>
    /// Set by FreezeVehicle and cleared by UnfreezeVehicle, which demands that it is set.
    /// </summary>
    bool isVehicleFrozen = false;
    private Vector3? nonObstructedExitPosition;

    /// <summary>
    /// A second call does nothing. The flag is set even when the body is already kinematic, in
    /// which case no coroutine starts.
    /// </summary>
    public void FreezeVehicle()
    {
        if (isVehicleFrozen) return;
        isVehicleFrozen = true;
        if (VehicleRigidbody.isKinematic) return;
        SetVehicleRigidbodyKinematicCarryingRigidbodies(true);
    }

    /// <summary>
    /// Throws unless a freeze happened and the body is kinematic. Calling it while an airborne
    /// freeze is still waiting for ground, with the body not yet kinematic, therefore throws.
    /// </summary>
    public void UnfreezeVehicle()
    {
        if (!isVehicleFrozen) throw new Exception("Vehicle has to be frozen, before it can be unfrozen.");
        if (!VehicleRigidbody.isKinematic) throw new Exception("VehicleRigidbody.isKinematic is supposed to have value of True.");
        SetVehicleRigidbodyKinematicCarryingRigidbodies(false);
        isVehicleFrozen = false;
    }

    /// <summary>
    /// Puts the first-person camera back under its original parent with its saved local pose and
    /// distance limit. If no original parent was stored, it is read from the local player's
    /// CameraTypeToggler. Both scales are reset to 1.
    /// </summary>
    protected override void DisableVehicleCamera()
    {
        GameObject fppCamera = GameControllerSecond.cameraTypeToggler.FPPCamera;
        
        if (fppCameraParentOriginal == null)
        {
            CameraTypeToggler cameraTypeToggler =
                GameController.LocalPlayer.GetComponent<CameraTypeToggler>();
            fppCameraParentOriginal = cameraTypeToggler.FPPCamera.transform.parent;
        }
        
        fppCamera.transform.parent = fppCameraParentOriginal;
        fppCamera.transform.localPosition = fppCameraLocalPositionOriginal;
        fppCamera.transform.localRotation = fppCameraLocalRotationOriginal;

        GameControllerSecond.cameraTypeToggler.FollowPosition.UseLimitDistance = fppCameraUseLimitDistOriginal;

        fppCamera.transform.parent.localScale = new Vector3(1, 1, 1);
        fppCamera.transform.localScale = new Vector3(1, 1, 1);
    }

    /// <summary>
    /// The vehicle can be driven only with an installed, unbroken board.
    /// </summary>
    protected override bool CheckVehicleCircuit()
    {
        return !BoardController.isBroken && BoardController.isInstalled;
    }

    /// <summary>
    /// Sets the broken-board message flag when the board is broken, but never clears it here. It
    /// re-runs EnableVehicleController and tells the screen whether a board is installed.
    /// </summary>
    public override void OnBoardStateUpdated()
    {
        if (BoardController.isBroken)
        {
            GameControllerSecond.helmetGUI.HelmetTPP.BrokenBoardMessageGUITPP.ConditionBoardBroken = true;
        }
        EnableVehicleController();

        screenController.OnBoardInitialized(BoardController.isInstalled);
    }

    /// <summary>
    /// Guards: the vehicle must be allowed to be enabled and not already enabled, no save may
    /// be running and no item may be equipped (checked before any state is set). The inner block
    /// also needs interactable and an installed, unbroken board.
    /// </summary>
    public override void EnableVehicle()
    {
        

        if (!CanLightVehicleBeEnabled || IsLightVehicleEnabled || DataManager.Instance.GetIsDuringSave() == true) return;// DataManager.Instance.GetIsDuringSave() == true means we are still during saving SaveId
        if (GameController.LocalPlayer.EquippedItem.Get() != null) return;
        if (interactable && CheckVehicleCircuit())
        {
            // Set before any other step, so a repeated call returns at the guard above.
            IsLightVehicleEnabled = true;

            // Saves the save/load state before blocking it; CoreDisableVehicle restores this saved
            // state.
            DataManager.Instance.SaveLastStateOfCanSaveLoad();
            DataManager.Instance.BlockCanSaveLoad(true);

            GameControllerSecond.helmetGUI.HelmetTPP.CantExitMessageGUITPP.ConditionInVehicle = true;
            GameControllerSecond.helmetGUI.HelmetTPP.BrokenBoardMessageGUITPP.ConditionInVehicle = true;

            // Clears the stored fall speed left over from a previous ride.
            ResetFallFromVehicle();
            VehicleTeleporter.AdjustPositionAndRotationOnVehicleEnable();
            // Start vehicle speed limit with battery charge.
            Start_SetVehicleSpeedBasedOnBatteryCharage_Coroutine();

            base.EnableVehicle();
            vehicleController.Wake();
            // Entering a vehicle that rides on a carrier first drops it at the carrier's spawn
            // point. The call returns at once when the vehicle is not attached.
            DetachFromAnotherVehicle();
            // The start point for the distance-travelled event that CoreDisableVehicle raises.
            drivenFrom = StandardCords.GetAbsolutePosition(vehicleController.transform.position, false);
            if (isKinematicAfterTouchedGroundCor != null)
            {
                StopCoroutine(isKinematicAfterTouchedGroundCor);
                isKinematicAfterTouchedGroundCor = null;
            }

            // Runs through the shared coroutine, which also cancels any freeze still in progress.
            SetVehicleRigidbodyKinematicCarryingRigidbodies(false);

            for (int i = 0; i < trails.Count; i++)
            {
                trails[i].gameObject.SetActive(true);
            }
            foreach (var particle in dustParticles)
            {
                particle.Play();
            }

            screenController.OnQuadActivation();
            RepositionStatus();

            SetVehicleInput();

            _lightVehicleReferenceHolder.GetReference<LightVehicleData>().IsUnlocked = true;
            MonoSingleton<GameControllerSecond>.Instance.RaycastManager.enabled = true;
            // Turned off while driving; CoreDisableVehicle turns it back on.
            GetComponent<BoxCollider>().enabled = false;
            if (interactionsBlocker != null)
            {
                interactionsBlocker.SetActive(true);
            }
            // Turned off while driving; DisableVehicle turns it back on, but the crash path
            // through PlayRagdollCrush does not.
            GameController.LocalPlayer.GetComponent<CharacterController>().enabled = false;

            if (GameControllerSecond.Instance)
            {
                GameControllerSecond.Instance.InsideAreaController.ResetPlayerTriggerAreasCounter();
            }

            if (OnVehicleEnabled != null)
            {
                OnVehicleEnabled.Invoke();
            }

            // Unsubscribed again in PlayRagdollCrush and in DisableVehicle.
            PlayerRagdollController.Instance.OnForceRagdollFall += OnForceRagdollFall;
        }

    }

    /// <summary>
    /// Plays the broken particles, marks the board broken with its break health percentage, plays a
    /// sound, and calls ManageDoor(true) on the hood.
    /// </summary>
    protected virtual void BreakVehicle()
    {
        brokenParticles.Play();
        BoardController.isBroken = true;
        BoardController.structureHPPercent = BoardController.structureHPPercentOnBreak;
        MonoSingleton<SoundManager>.Instance.PlayClip(BoardController._as, MonoSingleton<SoundManager>.Instance.envClips, 24);
        hood.ManageDoor(true);
    }

    /// <summary>
    /// base.DisableVehicle runs before the exit check. If leaving is not allowed, only the
    /// trying-to-exit flag is set and the player stays inside.
    /// </summary>
    public override void DisableVehicle()
    {
        base.DisableVehicle();
        if (!CanPlayerExitVehicle(true))
        {
            GameControllerSecond.helmetGUI.HelmetTPP.CantExitMessageGUITPP.ConditionTryingToExit = true;
            return;
        }

        if (!isAttachedToAnotherVehicle)
        {
            // An attached vehicle is left alone, because attaching has already made it kinematic.
            SetVehicleRigidbodyKinematic(true);
        }
        // CoreDisableVehicle calls FinishPlayingMusic again.
        FinishPlayingMusic();
        GameControllerSecond.helmetGUI.HelmetTPP.CantExitMessageGUITPP.ConditionInVehicle = false;
        GameControllerSecond.helmetGUI.HelmetTPP.BrokenBoardMessageGUITPP.ConditionInVehicle = false;
        GameController.LocalPlayer.GetComponent<CharacterController>().enabled = true;

        if (fading != null)
        {
            StopCoroutine(fading);
            fading = null;
        }
        fading = StartCoroutine(ShowDarkScreenOnExit());
        
        // Shared with PlayRagdollCrush; the steps after it belong only to a normal exit.
        CoreDisableVehicle();

        // remove additional args in case the crash was avoided in between those 2 method calls.
        PlayerRagdollController.Instance.OnForceRagdollFall -= OnForceRagdollFall;
        VehicleReset.StopCheckLocation();
        vehicleController.vehicleNRigidbody.enabled = false;
        vehicleController.Sleep();

        OnVehicleDisabled?.Invoke();
    }

    
    

    /// <summary>
    /// Requires some ground contact, a free exit position and a speed below the limit. For example,
    /// if the vehicle is grounded but the exit is blocked, the result is false, and the message
    /// shows only when throwMessage is true, subject to the cooldown. The cached exit position is
    /// updated whenever the vehicle is grounded.
    /// </summary>
    protected bool CanPlayerExitVehicle(bool throwMessage)
    {
        if (vehicleController.IsFullyGrounded() || vehicleController.IsGrounded())
        {
            nonObstructedExitPosition = ExitVehicleObstacleDetectorInstance.GetNonObstructedExitPosition();
            if (nonObstructedExitPosition != null)
            {
                return CanExitVehicleSpeedCondition();
            }
        }

        if (throwMessage) ShowCannotExitMessage();

        return false;
    }

    /// <summary>
    /// Does nothing for a destroyed vehicle or inside the cooldown. Otherwise it clears the
    /// can-exit flag and shows a high-priority notification.
    /// </summary>
    private void ShowCannotExitMessage()
    {
        if (isDestroyed) return;
        if ((lastCantLeaveAlertTime + cantLeaveAlertCooldown) < Time.time)
        {
            GameControllerSecond.helmetGUI.HelmetTPP.CantExitMessageGUITPP.ConditionCanExit = false;
            lastCantLeaveAlertTime = Time.time;

            MonoSingleton<NotificationController>.Instance.ShowMessage(
                Language.Get(KeyTranslation.CantExitVehicle), Values.NotificationValue.HIGH_PRIORITY, true, Color.blue);
        }
    }


    /// <summary>
    /// Returns at once when the duration is below 0.0001 or the vehicle is destroyed. Otherwise it
    /// resets the blend, waits the configured delay, and starts the fade for
    /// darkScreenDurationOnExit.
    /// </summary>
    private IEnumerator ShowDarkScreenOnExit()
    {
        if (darkScreenDurationOnExit < 0.0001f || isDestroyed) yield break;
        CameraBlend.instance.ResetBlend(true);

        yield return new WaitForSeconds(timeToWaitBeforeShowingDarkScreenOnExit);

        CameraBlend.instance.Init(false, null, darkScreenDurationOnExit);
    }


    /// <summary>
    /// Strictly less than: a display speed exactly equal to the limit blocks exiting.
    /// </summary>
    protected bool CanExitVehicleSpeedCondition()
    {
        return vehicleController.Speed * PELLANOR.VehiclePhysics2.Vehicle.displaySpeedMultiplier < minSpeedToExitVehicle;
    }

    /// <summary>
    /// Turns every wheel's controller on or off, as the kinematic changes need.
    /// </summary>
    private void SetWheelControllersActive(bool value) 
    {
        foreach (WheelComponent wheel in vehicleController.Wheels) 
        {
            wheel.wheelController.enabled = value;
        } 
    }

    /// <summary>
    /// The common exit path for a normal exit and for a crash. It restores the save/load state
    /// saved on enable, stops the battery speed coroutine, turns off input, lights and the player
    /// mixer mute, resets the camera, places the player, and then tries to attach the vehicle to a
    /// holder below it.
    /// </summary>
    protected virtual void CoreDisableVehicle()
    {
        FinishPlayingMusic();

        DataManager.Instance.RestoreLastStateOfCanSaveLoad();
        IsLightVehicleEnabled = false;

        Stop_SetVehicleSpeedBasedOnBatteryCharage_Coroutine();

        SetActiveVehicleControllerInput(false);

        SetLights(false);
        SwitchRearLights(false);

        MonoSingleton<SoundManager>.Instance.UnMute(MonoSingleton<SoundManager>.Instance.playerMixer);

        GameControllerSecond.cameraTypeToggler.TPPCameraScript.ResetToPlayerCameraMode();

        // Only a player who is inside is moved out and counted in the distance event.
        if (isInside)
        {
            MonoSingleton<GameEvents>.Instance.CallOnVehicleDistanceTraveled(vehicleType, Vector3.Distance(drivenFrom, StandardCords.GetAbsolutePosition(vehicleController.transform.position, false)));
            GameController.LocalPlayer.transform.localRotation = Quaternion.Euler(new Vector3(0f, 90f, 0f));

            // Asked again here because PlayRagdollCrush reaches this point without the exit check.
            // When no free spot exists, the detector's default exit position is used.
            nonObstructedExitPosition = ExitVehicleObstacleDetectorInstance.GetNonObstructedExitPosition();
            if (nonObstructedExitPosition != null)
            {
                GameController.LocalPlayer.transform.position = (Vector3)nonObstructedExitPosition;
            }
            else
            {
                GameController.LocalPlayer.transform.position = ExitVehicleObstacleDetectorInstance.GetDefaultExitPosition();
            }
        }
        // Cleared whether or not the player was inside, and before DisableVehicle is unsubscribed
        // from cancel.
        isInside = false;
        PlayerInputHandler.OnCancel -= DisableVehicle;

        GameController.LocalPlayer.transform.parent = null;
        GameController.LocalPlayer.gameObject.GetComponent<ChangeWhenUsingVehicles>().enableThings();
        GameController.LocalPlayer.GetComponentInChildren<MouseLook>(true).limitX = false;
        DisableVehicleCamera();
        actorObj.SetActive(false);
        GameController.LocalPlayer.GetComponent<CameraTypeToggler>().RefreshMouseLook();

        for (int i = 0; i < trails.Count; i++)
        {
            trails[i].gameObject.SetActive(false);
        }
        foreach (var particle in dustParticles)
        {
            particle.Stop();
        }

        screenController.OnQuadDeactivation();
        RepositionStatus();

        GameControllerSecond.RewiredInput.setPlayerMovementInput();

        // With no target, this raycasts below the vehicle. It returns at once unless
        // canBeAttachedToVehicles is set.
        AttachToAnotherVehicle(isCalledFromLoad: false);

        GetComponent<BoxCollider>().enabled = true;    
        if (interactionsBlocker != null)
        {
            interactionsBlocker.SetActive(false);
        }
    }

    /// <summary>
    /// true makes every differential Open, and false makes every one Locked.
    /// </summary>
    public void ToggleDifferentials(bool value)
    {
        IsDifferentialOn = value;
        foreach (DifferentialComponent differential in vehicleController.powertrain.differentials)
        {
            differential.differentialType = IsDifferentialOn ? DifferentialComponent.Type.Open : DifferentialComponent.Type.Locked;
        }
    }

    /// <summary>
    /// Makes the vehicle simulate for another driver: it unfreezes through the coroutine, also
    /// turns on the wheels, clears kinematic and enables vehicleNRigidbody straight away, wakes the
    /// controller, and shows trails and dust.
    /// </summary>
    public void OnVehicleUseByOtherPlayer()
    {
        SetVehicleRigidbodyKinematicCarryingRigidbodies(false);
        SetWheelControllersActive(true);
        vehicleRigidbody.isKinematic = false;
        vehicleController.vehicleNRigidbody.enabled = true;
        vehicleController.Wake();

        for (int i = 0; i < trails.Count; i++)
        {
            trails[i].gameObject.SetActive(true);
        }
        foreach (var particle in dustParticles)
        {
            particle.Play();
        }
    }

    /// <summary>
    /// Puts the controller to sleep and freezes through the coroutine unless the vehicle is
    /// attached. The body is set kinematic straight away either way, vehicleNRigidbody is disabled,
    /// and trails and dust are hidden.
    /// </summary>
    public void OnVehicleStopBeingUseByOtherPlayer()
    {
        vehicleController.Sleep();
        
        if (!isAttachedToAnotherVehicle)
        {
            SetVehicleRigidbodyKinematicCarryingRigidbodies(true);
        }
        vehicleRigidbody.isKinematic = true;

        vehicleController.vehicleNRigidbody.enabled = false;

        for (int i = 0; i < trails.Count; i++)
        {
            trails[i].gameObject.SetActive(false);
        }
        foreach (var particle in dustParticles)
        {
            particle.Stop();
        }
    }

    /// <summary>
    /// Collects colliders under this object, then replaces them with all colliders under the parent
    /// when a parent exists. The parent's set also includes this object's colliders.
    /// </summary>
    public void FindColliders()
    {
        VehicleColliders = GetComponentsInChildren<Collider>();
        if (transform.parent != null)
        {
            VehicleColliders = transform.parent.GetComponentsInChildren<Collider>();
        }
    }
}
