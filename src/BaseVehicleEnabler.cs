/*
 * Lets the local player enter and drive a vehicle, and handles what happens when the vehicle is
 * destroyed. Entry goes from OnInteract into EnableVehicle. It parents the player to the vehicle,
 * moves the first-person camera, aims the third-person camera at the vehicle, subscribes
 * DisableVehicle to PlayerInputHandler.OnCancel, sets isInside and then turns on controller input.
 * Input stays on only while the battery has charge and CheckVehicleCircuit passes, and turning it
 * on starts a per-frame coroutine that calls VehicleUpdate. Destruction goes through
 * basicDeathMethod, which spawns debris and explosion copies from the parent UnitVitals.
 */
using MapMagic;
using Mirror;
using PELLANOR;
using PELLANOR.VehiclePhysics;
using PELLANOR.VehiclePhysics2;
using PELLANOR.VehiclePhysics2.Modules.SpeedLimiter;
using PELLANOR.WheelController3D;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.Explosions;
using Evlemex.OccupyMars.Rover;
using Pyramid.States;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.Building;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.Events;
using UnityStandardAssets.Vehicles.Car;

public partial class BaseVehicleEnabler : InteractableObject {
    public GameObject actorObj;
    public VehicleController vehicleController;
    /// <summary>
    /// Local offset of the player inside the vehicle's transform, applied on entry.
    /// </summary>
    public Vector3 malePlayerPosition = new Vector3(0f, -0.133f, -0.3f);

    public SinglePowerDevice powerDevice;
    public bool isInside;

    [SerializeField] private VehicleReset vehicleReset;
    public VehicleReset VehicleReset { get { return vehicleReset; } }

    /// <summary>
    /// Set by basicDeathMethod so that death handling runs only once.
    /// </summary>
    [HideInInspector] public bool isDestroyed = false;
    /// <summary>
    /// Debris clones from the latest death handling; the list is cleared at its start, so it holds
    /// only that run's objects.
    /// </summary>
    [HideInInspector] public List<GameObject> trashAfterDestroy = new List<GameObject>();

    /// <summary>
    /// When false, EnableVehicle stops after its sound and item checks.
    /// </summary>
    protected bool interactable = true;
    // Where the player took the vehicle (StandardCords' absolute frame, so a world shift changes nothing); leaving reports the distance from here.
    protected Vector3 drivenFrom;

    [SerializeField] private UnityEvent onVehicleEnabled;
    [SerializeField] private UnityEvent onVehicleDisabled;
    public UnityEvent OnVehicleEnabled { get { return onVehicleEnabled; } }
    public UnityEvent OnVehicleDisabled { get { return onVehicleDisabled; } }

    /// <summary>
    /// Together with isUpdateCoroutineStarted, keeps at most one VehicleUpdateCoroutine running at
    /// a time.
    /// </summary>
    private Coroutine updateCoroutine;
    private bool isUpdateCoroutineStarted = false;

    /// <summary>
    /// Used both in the third-person pivot offset and as the camera script's vehicle height offset.
    /// </summary>
    [SerializeField] private float tppCameraHeight = 2f;

    [Header("Camera")]
    public Transform cameraFollow;
    /// <summary>
    /// Pose, parent and limit-distance flag that the first-person camera had before
    /// EnableVehicleCamera moved it under fppCameraParent.
    /// </summary>
    protected Vector3 fppCameraLocalPositionOriginal;
    protected Quaternion fppCameraLocalRotationOriginal;
    protected bool fppCameraUseLimitDistOriginal;
    public Transform fppCameraParent;
    protected Transform fppCameraParentOriginal;

    [Header("Music")]
    [SerializeField] protected MusicPlayer musicPlayer;

    [Header("EnginePower")]
    [SerializeField] private float decreaseEnginePowerWhenBatteryPercentageLessThan = 10f;
    /// <summary>
    /// Engine power, as a percentage of engineMaxPower, left with a full bucket; at 50 a full
    /// bucket gives 150 of 300.
    /// </summary>
    [SerializeField] private float maxEnginePowerPercentageWhenBucketFullOfResources = 50f;
    [SerializeField] private float engineMaxPower = 300f;
    [SerializeField] private float engineMinPower_LowBattery = 10f;
    /// <summary>
    /// Speed limit at engineMaxPower; SetEnginePower scales it linearly with the chosen power.
    /// </summary>
    [SerializeField] private float maxSpeed = 40f;

    public bool CantBeUsed { get; set; }

    /// <summary>
    /// Later calls do nothing once isDestroyed is set. If the player is inside, invoking OnCancel
    /// runs its subscribers, including the DisableVehicle added on entry, before debris and
    /// explosions appear.
    /// </summary>
    public virtual void basicDeathMethod() {
        if (!isDestroyed) {
            isDestroyed = true;
            if (isInside) {
                PlayerInputHandler.OnCancel();
            }
            doOnNaturalDeath();
        }
    }


    public virtual void doOnNaturalDeath() {
        trashAfterDestroy.Clear();

        // GetComponentInParent searches this object and then its parents; debris is spawned before
        // explosions.
        UnitVitals unitVital = GetComponentInParent<UnitVitals>();

        onNaturalDeathUnitVitals(unitVital);
        onNaturalDeathCreateExp(unitVital);
    }


    /// <summary>
    /// Clones each trash template at the template's world pose and clears the crack shaders on
    /// every child, inactive ones included. It then activates the clone and records it in
    /// trashAfterDestroy.
    /// </summary>
    public virtual void onNaturalDeathUnitVitals(UnitVitals unitVital) {
        for (int i = 0; i < unitVital.trashObjects.Length; i++) {
            GameObject trash = Instantiate(unitVital.trashObjects[i]);
            trash.transform.position = unitVital.trashObjects[i].transform.position;
            trash.transform.rotation = unitVital.trashObjects[i].transform.rotation;

            CracksShaderDetector[] cracks = trash.GetComponentsInChildren<CracksShaderDetector>(true);
            foreach (var crack in cracks) {
                crack.clear();
            }
            trash.SetActive(true);
            trashAfterDestroy.Add(trash);

            // Only an explosion death pushes debris. The force is lastExplosion.radius times
            // explosionForceModifier and the reach is radius times explosionRadiusModifier, so
            // radius 4 with modifiers 100 and 2 gives force 400 over 8 units. Nothing is pushed
            // when the clone has no Rigidbody on itself or a parent, or no last explosion is
            // recorded.
            if (unitVital.Entity.damageType == EntityEventHandler.DamageType.Explosion) {
                Rigidbody rigidbody = trash.GetComponentInParent<Rigidbody>();
                if (rigidbody != null && unitVital.lastExplosion != null) {
                    rigidbody.AddExplosionForce(
                        unitVital.lastExplosion.radius * unitVital.explosionForceModifier,
                        unitVital.lastExplosion.transform.position,
                        unitVital.lastExplosion.radius * unitVital.explosionRadiusModifier
                    );
                }
            }
        }
    }


    /// <summary>
    /// Clones and enables every explosion template at its pose. This happens only after an
    /// explosion death or when explosionOnNaturalDeath is set; otherwise the returned list is
    /// empty.
    /// </summary>
    public virtual List<ExplosionEffect> onNaturalDeathCreateExp(UnitVitals unitVital) {
        List<ExplosionEffect> explosionEffects = new List<ExplosionEffect>();
        if (unitVital.Entity.damageType == EntityEventHandler.DamageType.Explosion || unitVital.explosionOnNaturalDeath) {
            for (int i = 0; i < unitVital.explosionObjects.Count; i++) {
                ExplosionEffect exp = Instantiate(unitVital.explosionObjects[i]);
                exp.transform.position = unitVital.explosionObjects[i].transform.position;
                exp.transform.rotation = unitVital.explosionObjects[i].transform.rotation;
                exp.gameObject.SetActive(true);
                if (!exp.enabled) {
                    exp.enabled = true;
                }
                explosionEffects.Add(exp);
            }
        }
        return explosionEffects;
    }


    public virtual void repair(RoverRepairer RR) {

    }


    /// <summary>
    /// Does nothing while the pause menu is open, and only logs when CantBeUsed is set. After
    /// EnableVehicle, the local player's ChangeWhenUsingVehicles is pointed at this enabler and
    /// VehicleReset checks the location.
    /// </summary>
    public override void OnInteract(PlayerEventHandler player) {
        if (GameControllerSecond.Instance.PauseMenuManager.IsActive) {
            return;
        }

        if (CantBeUsed) {
            Debug.LogError("Cant use vehicle");
            return;
        }

        EnableVehicle();

        GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>().CurrentVehicleEnabler = this;

        vehicleReset.CheckLocation();
    }


    public override void OnRaycastStart(PlayerEventHandler player, bool allowInteraction) {
        // The base call always gets true, while the crosshair message uses the caller's
        // allowInteraction for its enabled state.
        base.OnRaycastStart(player, true);

        GameController.Crossair.listOfMessages[0].Toggle(true, allowInteraction);

        string interactMessage = Language.Get(KeyTranslation.Enter);
        // The examine hint is appended only when a knowledge target exists and CanShowExamInfo
        // allows it.
        bool canBeExamined = knowledgeTarget && CanShowExamInfo();
        if (canBeExamined) {
            interactMessage += "\n\n " + knowledgeTarget.objectTranslation.ToString() + " - Knowledege info: Press K";
        }

        GameController.Crossair.listOfMessages[0].SetText(interactMessage);
    }


    public override void OnRaycastUpdate(PlayerEventHandler player, bool allowInteraction) {
        base.OnRaycastUpdate(player, allowInteraction);

        GameController.Crossair.listOfMessages[0].UpdateTextColor(allowInteraction);
    }


    public override void OnRaycastEnd(PlayerEventHandler player) {
        base.OnRaycastEnd(player);

        // Hides and empties the first crosshair message that OnRaycastStart filled.
        GameController.Crossair.listOfMessages[0].Toggle(false, false);
        GameController.Crossair.listOfMessages[0].SetText("");
    }

    public virtual void UseEnergy() {
        //calculate using energy from battery
        float drainForThisFrame = Time.deltaTime * Mathf.Abs(vehicleController.input.Vertical);
        drainForThisFrame *= (1f / 12f);
        GetBatteryController().UnChargeBattery(drainForThisFrame);

        // Re-checked after each drain so that input turns off once the battery reaches zero.
        EnableVehicleController();
    }


    /// <summary>
    /// Does nothing while the player is outside. Input is enabled only when charge is above zero
    /// and CheckVehicleCircuit passes.
    /// </summary>
    protected virtual void EnableVehicleController() {
        if (isInside) {
            bool currentPower = GetBatteryController().GetBatteryLevel() > 0;
            SetActiveVehicleControllerInput(currentPower && CheckVehicleCircuit());
        }
    }


    /// <summary>
    /// Turning input on wakes the vehicle and starts the per-frame update coroutine; turning it off
    /// stops that coroutine.
    /// </summary>
    protected void SetActiveVehicleControllerInput(bool active) {
        vehicleController.doUpdateInput = active;

        if (active) {
            vehicleController.Wake();

            StartVehicleUpdateCoroutine();
        } else {
            StopVehicleUpdateCoroutine();
        }
    }


    protected void EnableVehicleCamera() {
        // Initializes the shared third-person camera on demand and aims it at the controller. Its
        // pivot sits tppCameraHeight above and 2 behind, with the camera pulled back a further 1.
        ThirdPersonOrbitCamMod camScript = GameControllerSecond.cameraTypeToggler.TPPCameraScript;

        if (!camScript.initialized) {
            camScript.Awake();
        }

        camScript.player = vehicleController.transform;
        camScript.pivotOffsetToChange = new Vector3(0, tppCameraHeight, -2);
        camScript.camOffsetToChange = new Vector3(0, 0, -1f);
        camScript.vechivleHeightOff = tppCameraHeight;

        // Unity calls OnEnable only when a script becomes enabled, so it is called directly here
        // when the script is already enabled.
        if (camScript.enabled) {
            camScript.OnEnable();
        }

        CameraTypeToggler player = GameController.LocalPlayer.GetComponent<CameraTypeToggler>();

        GameObject FPPCam = player.FPPCamera;

        // The original parent, local pose and limit-distance flag are saved into the protected
        // fields before any of them change.
        fppCameraParentOriginal = FPPCam.transform.parent;
        fppCameraLocalPositionOriginal = FPPCam.transform.localPosition;
        fppCameraLocalRotationOriginal = FPPCam.transform.localRotation;
        fppCameraUseLimitDistOriginal = player.FollowPosition.UseLimitDistance;

        player.FollowPosition.UseLimitDistance = false;
        // Passing false keeps the camera's local position and rotation values, now relative to
        // fppCameraParent.
        FPPCam.transform.SetParent(fppCameraParent, false);
        player.FollowPosition.vehiclefollowed = cameraFollow;
    }


    protected virtual bool IsBatteryLevelLow() {
        // Charge is taken as a share of MaxBatteryWorkingTime. A level of 50 out of 1000 gives 5%,
        // which is under the default threshold of 10, so the battery counts as low.
        float percentageBatterChagreLeft = (GetBatteryController().GetBatteryLevel() / GetBatteryController().MaxBatteryWorkingTime) * 100f;
        bool isBatteryLevelLow = percentageBatterChagreLeft < decreaseEnginePowerWhenBatteryPercentageLessThan;

        return isBatteryLevelLow;
    }


    protected void Start_SetVehicleSpeedBasedOnBatteryCharage_Coroutine() {
        // The stored handle stops a second call from starting a duplicate; the stop method clears
        // it so the coroutine can start again.
        if (coroutine_SetRoverSpeedBasedOnBatteryCharage == null) {
            coroutine_SetRoverSpeedBasedOnBatteryCharage = StartCoroutine(SetVehicleEnginePower());
        }
    }


    protected void Stop_SetVehicleSpeedBasedOnBatteryCharage_Coroutine() {
        if (coroutine_SetRoverSpeedBasedOnBatteryCharage != null) {
            StopCoroutine(coroutine_SetRoverSpeedBasedOnBatteryCharage);
            coroutine_SetRoverSpeedBasedOnBatteryCharage = null;
        }
    }


    /// <summary>
    /// Sorts ascending and takes the smallest candidate, so the strictest limit wins. The speed
    /// limit follows the same ratio: 225 of 300 power gives 40 × 0.75 = 30.
    /// </summary>
    private void SetEnginePower(List<float> listOfPowerValues) {
        listOfPowerValues.Sort();

        vehicleController.powertrain.engine.maxPower = listOfPowerValues[0];
        vehicleController.moduleManager.GetModule<SpeedLimiterModule>().speedLimit = (vehicleController.powertrain.engine.maxPower / engineMaxPower) * maxSpeed;
    }


    Coroutine coroutine_SetRoverSpeedBasedOnBatteryCharage;
    /// <summary>
    /// Once per second, gathers candidate power values and applies the smallest. The candidates are
    /// the low-battery power when the battery is low, a bucket-reduced value when a bucket exists,
    /// and engineMaxPower every time, so the list is never empty.
    /// </summary>
    private IEnumerator SetVehicleEnginePower() {
        while (true) {
            yield return new WaitForSeconds(1);
            List<float> listOfPowerValues = new List<float>();

            //check battery charge
            if (IsBatteryLevelLow()) {
                listOfPowerValues.Add(engineMinPower_LowBattery);
            }

            //check bucket capacity
            RoverBucket bucket = GetBucket();
            if (bucket != null) {
                float procentageOfFullBucket = bucket.GetFillProcentage(); //how full is the bucket (100% = 1.0f | 50% = 0.5f)
                // Power falls linearly with fill. With a maximum of 300 and 50% at full, a
                // half-full bucket gives 300 × (1 − 0.5 × 0.5) = 225 and a full one gives 150.
                float calculatedEnginePower = engineMaxPower * (1f - (procentageOfFullBucket * (1f - (maxEnginePowerPercentageWhenBucketFullOfResources / 100f))));
                listOfPowerValues.Add(calculatedEnginePower);
            }

            listOfPowerValues.Add(engineMaxPower);
            SetEnginePower(listOfPowerValues);
        }
    }


    protected void StartVehicleUpdateCoroutine() {
        // The flag keeps repeated activations from starting extra update loops.
        if (!isUpdateCoroutineStarted) {
            isUpdateCoroutineStarted = true;
            updateCoroutine = StartCoroutine(VehicleUpdateCoroutine());
        }
    }


    protected void StopVehicleUpdateCoroutine() {
        // With no handle there is nothing to stop, so the flag is cleared and a later start can
        // run.
        if (updateCoroutine == null) {
            isUpdateCoroutineStarted = false;
        }

        if (isUpdateCoroutineStarted) {
            StopCoroutine(updateCoroutine);
            updateCoroutine = null;
            isUpdateCoroutineStarted = false;
        }
    }


    /// <summary>
    /// Calls VehicleUpdate once per frame until the coroutine is stopped.
    /// </summary>
    protected IEnumerator VehicleUpdateCoroutine() {
        while (true) {
            VehicleUpdate();
            yield return null;
        }
    }


    /// <summary>
    /// Subclass hook that runs every frame while controller input is active.
    /// </summary>
    protected virtual void VehicleUpdate() {

    }


    /// <summary>
    /// The base version only turns off the UI camera that EnableVehicle turned on.
    /// </summary>
    public virtual void DisableVehicle() {
        GameController.WorldCamera.GetComponent<Evlemex.OccupyMars.Cameras.WorldCamera>().DisableUICamera();
    }


    public virtual void EnableVehicle() {
        // The sounds play before any check, so they also play when entry is refused below.
        MonoSingleton<SoundManager>.Instance.PlayClip(MonoSingleton<SoundManager>.Instance.interfaceSounds, MonoSingleton<SoundManager>.Instance.interfaceClips, 5, false);
        MonoSingleton<SoundManager>.Instance.PlayPriorityMusic(MonoSingleton<SoundManager>.Instance.musicAudio, MonoSingleton<SoundManager>.Instance.musicClips, musicPlayer);

        // Entry is refused while the player drags an object that cannot be released, or holds an
        // equipped item.
        if (GameController.LocalPlayer.SelectedDragableObject.Get() != null && !GameController.LocalPlayer.DragObject.TryStop()) {
            return;
        }

        if (GameController.LocalPlayer.EquippedItem.Get() != null) {
            return;
        }

        if (!isInside && interactable && CheckVehicleCircuit()) {
            if (MonoSingleton<PlayerAndSuitParams>.Instance.flashLightEnabled()) {
                MonoSingleton<PlayerAndSuitParams>.Instance.forceToogleFlashlight();
            }
            MonoSingleton<SoundManager>.Instance.Mute(MonoSingleton<SoundManager>.Instance.playerMixer);
            EnableVehicleCamera();
            GameController.LocalPlayer.GetComponent<PlayerBuilder>().m_BuildingHelpers.ClearPreview(true, true);
            GameController.LocalPlayer.Run.ForceStop();
            GameController.LocalPlayer.Walk.ForceStop();
            // Parenting makes the player ride with the vehicle at malePlayerPosition, facing the
            // vehicle's forward.
            GameController.LocalPlayer.transform.parent = vehicleController.transform;
            GameController.LocalPlayer.transform.localPosition = malePlayerPosition;
            GameController.LocalPlayer.transform.localRotation = Quaternion.identity;

            // Subscribing here lets both the cancel input and basicDeathMethod's OnCancel call run
            // DisableVehicle.
            PlayerInputHandler.OnCancel += DisableVehicle;

            GameController.LocalPlayer.GetComponent<ChangeWhenUsingVehicles>().disableThings(GetOccupyVelhicleType(), this);

            GameController.LocalPlayer.GetComponentInChildren<MouseLook>(true).limitX = true;

            // Must be set before EnableVehicleController, which does nothing while isInside is
            // false.
            isInside = true;

            GameControllerSecond.Instance.PlayerState1 = GameControllerSecond.PlayerState.Vehicle;
            actorObj.SetActive(true);

            GameController.Crossair.listOfMessages[0].Toggle(false, false);
            GameController.Crossair.listOfMessages[0].SetText(Language.Get(KeyTranslation.Use));

            EnableVehicleController();

            vehicleController.vehicleNRigidbody.enabled = true;

            GameController.WorldCamera.GetComponent<Evlemex.OccupyMars.Cameras.WorldCamera>().EnableUICamera();
        }
    }


    protected virtual OccupyVelhicleType GetOccupyVelhicleType() {
        return OccupyVelhicleType.Rover;
    }


    public virtual bool IsGrounded() {
        // The ray starts 1.5 below the pivot along the vehicle's down axis and reaches 0.5
        // further. Only ground 1.5 to 2.0 below the pivot on the given layer mask counts.
        if (Physics.Raycast(transform.position - transform.up * 1.5f, -transform.up, 0.5f, 4194305)) {
            return true;
        }
        return false;
    }


    /// <summary>
    /// Without an override, no bucket term enters the power calculation.
    /// </summary>
    protected virtual RoverBucket GetBucket() {
        return null;
    }


    protected void FinishPlayingMusic() {
        musicPlayer.MusicFinished();
    }


    RigidbodyInterpolation oldInterpolationMode;
    protected virtual void Awake() {
        // Subscribed here and removed in OnDestroy, so a destroyed enabler gets no world shift
        // callbacks.
        WorldShifter.OnWorldShiftedStart += OnWorldShiftedStart;
        WorldShifter.OnWorldShiftedEnd += OnWorldShiftedEnd;
    }


    protected virtual void OnDestroy() {
        WorldShifter.OnWorldShiftedStart -= OnWorldShiftedStart;
        WorldShifter.OnWorldShiftedEnd -= OnWorldShiftedEnd;
    }


    protected virtual void OnWorldShiftedStart(Vector2 shift) {
        // Interpolation is off during a shift and restored from oldInterpolationMode afterwards.
        // This keeps the rigidbody from being smoothed between its pre-shift and shifted
        // positions.
        oldInterpolationMode = vehicleController.vehicleRigidbody.interpolation;
        vehicleController.vehicleRigidbody.interpolation = RigidbodyInterpolation.None;
    }


    protected virtual void OnWorldShiftedEnd(Vector2 shift) {
        vehicleController.vehicleRigidbody.interpolation = oldInterpolationMode;
    }
}
