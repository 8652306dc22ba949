/*
 * Persists and restores one light vehicle's state through ES2 and drives the crate indicator
 * objects on its UI. Start subscribes to DataManager's new-game, save and load-finish events and
 * prepares the battery. SaveGame writes battery data under a per-vehicle key. LoadGame waits a few
 * frames, reads the record supplied by the subclass's GetES2Data plus optional reset data, applies
 * them in Load, and then reattaches the vehicle to another one in LateLoad. The board controller
 * and enabler are fetched lazily from the shared references holder, and subclasses set vehicleType
 * in Awake.
 */
using EPOOutline.Example;
using GDX.Collections;
using PELLANOR.VehiclePhysics2;
using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.Rover;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    /// <summary>
    /// VehicleUnitVitals is read through GetComponent in Load and LoadOnStartDestroyed_V4, and this
    /// attribute makes Unity add the component so those lookups find it.
    /// </summary>
    [RequireComponent(typeof(VehicleUnitVitals))]
    public class LightVehicleData : MonoBehaviour, ILightVehicleReference
    {
        [SerializeField] private LightVehicleReferencesHolder _lightVehicleReferenceHolder;
        /// <summary>
        /// Passed unchanged as the Y component of the offset vector given to the
        /// SnapToTerrainOnlyDown extension.
        /// </summary>
        [SerializeField] private float snapOffset = 0.6f;
        /// <summary>
        /// Indexed by the same socket index as the added-flags list, so a socketIndex passed to
        /// AddCrate or RemoveCrate must be below Count.
        /// </summary>
        [SerializeField] private List<GameObject> CratesUIObjects = new List<GameObject>();
        /// <summary>
        /// Holds one flag per crate socket: null means never set, true means added and false means
        /// removed. It is built lazily by the CrateUIObjectsAdded getter.
        /// </summary>
        private List<bool?> crateUIObjectsAdded;
        private QuadBoardController _boardController;
        private LightVehicleEnabler _enabler;
        protected int vehicleId;
        private bool isUnlocked;

        /// <summary>
        /// Returns the raw field, so it stays null until AddCrate, RemoveCrate or ResetCratesUI has
        /// read the lazy getter once.
        /// </summary>
        public List<bool?> CrateUIObjectsAddedPublic => crateUIObjectsAdded;

        /// <summary>
        /// The base exposes no device and ignores assignments; MarsTruckData overrides this with
        /// its serialized device.
        /// </summary>
        public virtual SingleWaterDevice OxygenDevice
        {
            get => default;
            set { }
        }

        /// <summary>
        /// Looked up on first use and cached, so LightVehicleReferenceHolder must be assigned
        /// before this is read.
        /// </summary>
        protected QuadBoardController BoardController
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

        protected LightVehicleEnabler Enabler
        {
            get
            {
                if (_enabler == null)
                {
                    _enabler = LightVehicleReferenceHolder.GetReference<LightVehicleEnabler>();
                }

                return _enabler;
            }
        }

        /// <summary>
        /// Sized to CratesUIObjects.Count with every entry null on first access; objects added to
        /// CratesUIObjects after that get no flag.
        /// </summary>
        private List<bool?> CrateUIObjectsAdded
        {
            get
            {
                if (crateUIObjectsAdded == null)
                {
                    crateUIObjectsAdded = new List<bool?>();
                    for (int i = 0; i < CratesUIObjects.Count; i++)
                    {
                        crateUIObjectsAdded.Add(null);
                    }
                }

                return crateUIObjectsAdded;
            }
        }

        /// <summary>
        /// Receives the restored reset coordinates in Load, and the subclasses pass it into their
        /// save records.
        /// </summary>
        [SerializeField]
        protected Evlemex.OccupyMars.Rover.VehicleReset vehicleReset;

        public LightVehicleReferencesHolder LightVehicleReferenceHolder
        {
            get { return _lightVehicleReferenceHolder; }
            set { _lightVehicleReferenceHolder = value; }
        }

        /// <summary>
        /// Part of every ES2 key for this vehicle; Load overwrites it with the saved id at the very
        /// end.
        /// </summary>
        public int VehicleId
        {
            get => vehicleId;
            set => vehicleId = value;
        }

        public bool IsUnlocked
        {
            get => isUnlocked;
            set => isUnlocked = value;
        }

        protected VehicleType vehicleType;

        public VehicleType VehicleType => vehicleType;

        /// <summary>
        /// The three subscriptions are removed again in OnDestroy. When the session is neither
        /// loading a save nor creating a new game, the battery is filled with the false flag.
        /// Otherwise the rigidbody becomes kinematic, so physics does not move it before NewGame or
        /// Load places it.
        /// </summary>
        protected virtual void Start()
        {
            DataManager.OnNewGame += NewGame;
            DataManager.OnSaveData += SaveGame;
            DataManager.OnLoadFinish += StartGame;

            Enabler.InitBatteryController();

            if (!DataManager.isLoadData && !DataManager.createNewGame)
                Enabler.batteryController.SetBatteryToMaximum(false);
            else
                GetComponent<Rigidbody>().isKinematic = true;
        }

        /// <summary>
        /// DataManager's events are reached through the type, so unsubscribing here stops them from
        /// calling into a destroyed instance.
        /// </summary>
        private void OnDestroy()
        {
            DataManager.OnNewGame -= NewGame;
            DataManager.OnSaveData -= SaveGame;
            DataManager.OnLoadFinish -= StartGame;
        }

        /// <summary>
        /// ContextMenu lets this be run from the inspector; it snaps the vehicle down to the
        /// terrain first and then fills the battery.
        /// </summary>
        [ContextMenu("Snap to Terrain and set battery to maximum")]
        protected virtual void NewGame()
        {
            SnapToTerrainOnlyDown();
            Enabler.batteryController.SetBatteryToMaximum();
        }

        public void SnapToTerrainOnlyDown()
        {
            RaycastHit _;
            // The raycast hit is discarded; 100 and the snapOffset vector are handed straight to
            // the extension.
            transform.SnapToTerrainOnlyDown(100.0f, out _, new Vector3(0f, snapOffset, 0f));
        }

        public void SetMaxBattery()
        {
            Enabler.AccumulatorComponent.ChangeMaxAccumulatorPowerOnSpawn();
        }

        /// <summary>
        /// Saves only the battery; subclasses call this first and then write their main record.
        /// With VehicleId 3 the key is "GameData?tag=LightVehicleBatteries3", the same key that
        /// Load checks.
        /// </summary>
        protected virtual void SaveGame()
        {
            RoverBatteryDataES2_V33 toES2 = new RoverBatteryDataES2_V33(Enabler.batteryController);
            ES2.Save(toES2, "GameData?tag=LightVehicleBatteries" + VehicleId);
        }

        /// <summary>
        /// Loading starts only when a main record exists under Enabler.identifier + VehicleId;
        /// otherwise the vehicle keeps its current state.
        /// </summary>
        public void LoadGame()
        {
            if (ES2.Exists(Enabler.identifier + VehicleId))
            {
                StartCoroutine(LoadCoroutine());
            }
        }

        /// <summary>
        /// Each yield return null waits one frame, so Load runs after four frames and LateLoad runs
        /// four frames after Load.
        /// </summary>
        private IEnumerator LoadCoroutine()
        {
            for (int i = 0; i < 4; i++)
            {
                yield return null;
            }

            LightVehicleDataES2 fromES2 = GetES2Data();
            AdditionalLightVehicleDataES2 additionalLightVehicleDataES2 = GetAdditionalData();
            Load(fromES2, additionalLightVehicleDataES2);

            for (int i = 0; i < 4; i++)
            {
                yield return null;
            }
            
            LateLoad(fromES2);
        }

        /// <summary>
        /// Reads the record stored under the main key plus "AdditionalData", or returns null when
        /// it is absent; Load then leaves the vehicleReset coordinates as they are.
        /// </summary>
        private AdditionalLightVehicleDataES2 GetAdditionalData()
        {
            return !ES2.Exists(Enabler.identifier + VehicleId + "AdditionalData") ? null :
                ES2.Load<AdditionalLightVehicleDataES2>(Enabler.identifier + VehicleId + "AdditionalData");
        }
        
        /// <summary>
        /// Subclasses override this to pick the record type that matches the save file version.
        /// </summary>
        protected virtual LightVehicleDataES2 GetES2Data()
        {
            return null;
        }

        /// <summary>
        /// Restores the reset coordinates from the additional data first, then the transform,
        /// lights, battery, board and vitals. Each loop indexes the vehicleReset arrays by the
        /// saved array length, so the target arrays must be at least that long.
        /// </summary>
        protected virtual void Load(LightVehicleDataES2 fromES2, AdditionalLightVehicleDataES2 additionalLightVehicleDataES2)
        {
            if (additionalLightVehicleDataES2 != null)
            {
                for (int i = 0; i < additionalLightVehicleDataES2.VehicleCords.Length; i++)
                {
                    vehicleReset.VehicleCords[i] =
                        StandardCords.GetCordsPosition(additionalLightVehicleDataES2.VehicleCords[i]);
                }
                for (int i = 0; i < additionalLightVehicleDataES2.TrailerCords.Length; i++)
                {
                    vehicleReset.TrailerCords[i] =
                        StandardCords.GetCordsPosition(additionalLightVehicleDataES2.TrailerCords[i]);
                }
                vehicleReset.VehicleRotation = additionalLightVehicleDataES2.VehicleRotation;
                vehicleReset.TrailerRotation = additionalLightVehicleDataES2.TrailerRotation;
            }

            // The rigidbody is made kinematic before the saved position and rotation are written
            // to the transform.
            Enabler.SetVehicleRigidbodyKinematic();
            transform.position = fromES2.position;
            transform.rotation = fromES2.rotation;
            Enabler.SetLights(fromES2.lightsTurnedOn);
            // Only records of type V18, or types derived from it, carry the reset-location fields.
            if (fromES2 is LightVehicleDataES2_V18)
            {
                LoadDataFromResetVehicle(fromES2 as LightVehicleDataES2_V18);
            }
            // The separate battery record is optional; when it is found, SetData applies it first.
            if (ES2.Exists("GameData?tag=LightVehicleBatteries" + VehicleId))
            {
                RoverBatteryDataES2_V33 fromBattery = ES2.Load<RoverBatteryDataES2_V33>("GameData?tag=LightVehicleBatteries" + VehicleId);
                Enabler.batteryController.SetData(fromBattery);
            }
            // Runs after SetData, so the battery level from the main record is the one that stays.
            Enabler.batteryController.SetCurrentEnergyInRover(fromES2.batteryLevel);

            // Switches the child power device to string-keyed saving; with saved id 2 its key
            // becomes "lightVehicle2".
            var powerDevice = GetComponentInChildren<SinglePowerDevice>();
            if (powerDevice != null)
            {
                powerDevice.useDefaultSave = false;
                powerDevice.UseStringSave = true;
                powerDevice.SavingString = "lightVehicle" + fromES2.id;
            }

            BoardController.isInstalled = fromES2.isBoardInstalled;
            BoardController.isBroken = fromES2.isBoardBroken;
            // A board loaded as broken gets its structure HP percent set to 0.4.
            if (BoardController.isBroken)
            {
                BoardController.structureHPPercent = 0.4f;
            }

            // A destroyed vehicle is rebuilt later, when the start button is clicked; health,
            // cracks, smog, ice and dirt are restored here only for intact vehicles.
            if (fromES2.isDestroyed)
            {
                DataManager.OnStartButtonClick += LoadOnStartDestroyed_V4;
            }
            else
            {
                var vitals = GetComponent<VehicleUnitVitals>();
                vitals.Entity.Health.SetAndDontUpdate(fromES2.hp);
                vitals.manageCrackByHP();
                vitals.smogLevel = fromES2.smogValue;
                vitals.iceLevel = fromES2.iceValue;
                vitals.DirtLevel = fromES2.dirtValue;
                vitals.manageSmog(vitals.smogLevel);
                vitals.manageIce(vitals.iceLevel);
            }

            // Set last, so every key built earlier in this method still used the VehicleId from
            // before loading.
            VehicleId = fromES2.id;
            IsUnlocked = fromES2.isUnlocked;
        }

        /// <summary>
        /// Returns without change when the record has no attachment, the attached id does not parse
        /// as an int, or the vehicles manager has no light vehicle with that id. Otherwise it
        /// attaches this enabler to the other vehicle's enabler with the true flag. The local
        /// vehicleId hides the field of the same name.
        /// </summary>
        protected virtual void LateLoad(LightVehicleDataES2 fromES2)
        {
            if (!fromES2.IsAttachedToAnotherVehicle() || !int.TryParse(fromES2.attachedToAnotherVehicleId, out int vehicleId) || 
                !MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.VehiclesManager.TryGetLightVehicle(vehicleId, out LightVehicleReferencesHolder referencesHolder))
                return;
            Enabler.AttachToAnotherVehicle(referencesHolder.GetReference<LightVehicleEnabler>(), true);
        }

        /// <summary>
        /// Copies the reset state from a V18 record into vehicleReset, converting each stored
        /// coordinate with StandardCords.GetCordsPosition.
        /// </summary>
        private void LoadDataFromResetVehicle(LightVehicleDataES2_V18 fromES2)
        {
            vehicleReset.VehicleLocationToSetAfterReset =
                StandardCords.GetCordsPosition(fromES2.VehicleLocationToSetAfterReset);
            vehicleReset.VehicleRotationToSetAfterReset = fromES2.VehicleRotationToSetAfterReset;

            vehicleReset.TrailerPositionToSetAfterReset =
                StandardCords.GetCordsPosition(fromES2.TrailerLocationToSetAfterReset);
            vehicleReset.TrailerRotationToSetAfterReset = fromES2.TrailerRotationToSetAfterReset;

            vehicleReset.CanResetVehicle = fromES2.CanResetVehicle;
            vehicleReset.CanResetTrailer = fromES2.CanResetTrailer;

            vehicleReset.LastVehicleLocation = StandardCords.GetCordsPosition(fromES2.LastVehicleLocation);
            vehicleReset.LastVehicleRotation = fromES2.LastVehicleRotation;

            vehicleReset.LastTrailerLocation = StandardCords.GetCordsPosition(fromES2.LastTrailerLocation);
            vehicleReset.LastTrailerRotation = fromES2.LastTrailerRotation;

            vehicleReset.IsLastVehicleLocationAndRotationSet = fromES2.IsLastVehicleLocationAndRotationSet;
            vehicleReset.IsLastTrailerLocationAndRotationSet = fromES2.IsLastTrailerLocationAndRotationSet;
        }

        /// <summary>
        /// Re-reads the saved record. If the enabler is missing it returns and stays subscribed.
        /// Otherwise it spawns one object per vitals.trashObjects entry, placing the i-th at
        /// trashPositions[i] and trashRotations[i], so the saved arrays must be at least as long.
        /// Only prefabs that carry a RoverRepairer get repairHp. Crack detectors are cleared,
        /// including those on inactive children. Finally the vehicle is deactivated and the handler
        /// unsubscribes.
        /// </summary>
        protected void LoadOnStartDestroyed_V4()
        {
            LightVehicleDataES2 fromES2 = GetES2Data();
            if (!Enabler)
                return;
            var vitals = GetComponent<VehicleUnitVitals>();
            vitals.Entity.Health.SetAndDontUpdate(fromES2.hp);
            Enabler.isDestroyed = true;
            for (int i = 0; i < vitals.trashObjects.Length; ++i)
            {
                GameObject newTrash = Instantiate(vitals.trashObjects[i]);
                if (vitals.trashObjects[i].GetComponent<RoverRepairer>())
                {
                    newTrash.GetComponent<RoverRepairer>().hp = fromES2.repairHp;
                }

                foreach (CracksShaderDetector cst in newTrash.GetComponentsInChildren<CracksShaderDetector>(true))
                    cst.clear();
                newTrash.transform.position = fromES2.trashPositions[i];
                newTrash.transform.eulerAngles = fromES2.trashRotations[i];
                Enabler.trashAfterDestroy.Add(newTrash);
                newTrash.SetActive(true);
            }

            this.gameObject.SetActive(false);
            DataManager.OnStartButtonClick -= LoadOnStartDestroyed_V4;
        }

        private void StartGame()
        {
        }

        /// <summary>
        /// Makes the local player interact with the QuadEnabler, then unsubscribes so each
        /// subscription fires once.
        /// </summary>
        public void interactFromLoad()
        {
            GetComponent<QuadEnabler>().OnInteract(GameController.LocalPlayer);
            DataManager.OnStartButtonClick -= interactFromLoad;
        }

        public void AddCrate(int socketIndex, DragBuilderPart DBP, IDragBuilder DB)
        {
            CrateUIObjectsAdded[socketIndex] = true;
            ResetCratesUI();
        }

        public void RemoveCrate(int socketIndex, DragBuilderPart DBP, IDragBuilder DB)
        {
            CrateUIObjectsAdded[socketIndex] = false;
            ResetCratesUI();
        }

        /// <summary>
        /// A null flag and a false flag both hide the indicator; only true shows it.
        /// </summary>
        public void ResetCratesUI()
        {
            for (int i = 0; i < CrateUIObjectsAdded.Count; i++)
            {
                bool? crateUIObject = CrateUIObjectsAdded[i];
                if (!crateUIObject.HasValue)
                {
                    CratesUIObjects[i].SetActive(false);
                }
                else
                {
                    bool value = crateUIObject.Value;
                    CratesUIObjects[i].SetActive(value);
                }
            }
        }
        
        /// <summary>
        /// The base does nothing; MarsTruckData overrides this to build its container id.
        /// </summary>
        public virtual void GenerateContainerDataID()
        {
        }
    }
}
