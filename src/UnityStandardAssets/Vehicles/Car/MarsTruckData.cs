/*
 * Extends the light vehicle's save and load with truck state: an oxygen store, counts of oxygen
 * and power extensions, a power upgrade slot, a bucket and a state context. The extension add and
 * remove callbacks either change the oxygen device's capacity and charge or forward to the battery
 * controller. Saving always writes a V30 record plus the additional reset data. Loading picks both
 * the record type and the follow-up steps from the save file version, using the thresholds 18, 25
 * and 30.
 */
using System;
using GDX.Collections;
using Newtonsoft.Json;
using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.Rover;
using UltimateSurvival;
using UnityEngine;
using UnityEngine.Serialization;

namespace UnityStandardAssets.Vehicles.Car
{
    public class MarsTruckData : LightVehicleData, IVehicleExtensions
    {
        [SerializeField]
        private SingleWaterDevice oxygenDevice;
        [SerializeField]
        private int oxygenExtension;
        [SerializeField]
        private int powerExtension;
        [SerializeField]
        private Transform oxygenExtensionParent;
        [SerializeField]
        private Transform powerExtensionParent;
        [SerializeField]
        private DragBuilderStatic oxygenUpgrade;
        [SerializeField]
        private DragBuilderStatic powerUpgrade;
        [SerializeField]
        private ContainerData containerData;
        
        private LightVehicleBucket _bucket;
        private ILightVehicleStateContext _lightVehicleStateContext;

        public override SingleWaterDevice OxygenDevice
        {
            get => oxygenDevice;
            set => oxygenDevice = value;
        }

        public int OxygenExtension
        {
            get => oxygenExtension;
            set => oxygenExtension = value;
        }

        public int PowerExtension
        {
            get => powerExtension;
            set => powerExtension = value;
        }

        public Transform OxygenExtensionParent
        {
            get => oxygenExtensionParent;
            set => oxygenExtensionParent = value;
        }

        public Transform PowerExtensionParent
        {
            get => powerExtensionParent;
            set => powerExtensionParent = value;
        }

        public ContainerData ContainerData => containerData;

        public DragBuilderStatic OxygenUpgrade => oxygenUpgrade;

        public DragBuilderStatic PowerUpgrade => powerUpgrade;

        /// <summary>
        /// Fetched from the references holder on first use and cached afterwards.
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

        /// <summary>
        /// Resolved by interface type from the references holder on first use and cached
        /// afterwards.
        /// </summary>
        private ILightVehicleStateContext LightVehicleStateContext
        {
            get
            {
                if (_lightVehicleStateContext == null)
                {
                    _lightVehicleStateContext = LightVehicleReferenceHolder.GetReference<ILightVehicleStateContext>();
                }

                return _lightVehicleStateContext;
            }
        }

        /// <summary>
        /// Sets the type in Awake, before Start and any saving read it.
        /// </summary>
        private void Awake()
        {
            vehicleType = VehicleType.Truck;
        }

        /// <summary>
        /// The oxygen store starts empty after the base setup; AddOxygenExtension then adds
        /// capacity and, when not loading, charge.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            OxygenDevice.setActualStore(0f);
        }
        
        /// <summary>
        /// With vehicleId 5 the container id becomes "MarsTruckContainer5".
        /// </summary>
        public override void GenerateContainerDataID()
        {
            containerData.id = $"MarsTruckContainer{vehicleId}";
        }

        /// <summary>
        /// Capacity grows by the item's default durability, but charge grows by its current
        /// durability only when not loading. For default 100 and current 40, max rises by 100 and
        /// the store rises by 40.
        /// </summary>
        public void AddOxygenExtension(int socketIndex, DragBuilderPart DBP, IDragBuilder DB)
        {
            OxygenExtension += 1;
            ItemProperty.Float durability = DBP.ItemToAdd.GetPropertyValue("Durability").Float;
            OxygenDevice.maxStoreValue += durability.Default;
            if (!DataManager.isLoadData)
            {
                OxygenDevice.setActualStore(OxygenDevice.getActualStore() + durability.Current);
            }
        }

        /// <summary>
        /// Moves up to one item's default capacity of charge back into the removed item's
        /// durability and writes that back to the item's property. With store 150 and default 100,
        /// the item gets 100 and the store keeps 50; with store 30, the item gets 30 and the store
        /// drops to 0. Max falls by 100 either way.
        /// </summary>
        public void RemoveOxygenExtension(int socketIndex, DragBuilderPart DBP, IDragBuilder DB)
        {
            OxygenExtension -= 1;
            ItemProperty.Value durabilityValue = DBP.ItemToAdd.GetPropertyValue("Durability");
            ItemProperty.Float durability = durabilityValue.Float;
            float currentCapacity = OxygenDevice.getActualStore();
            durability.Current = Mathf.Clamp(currentCapacity, 0f, durability.Default);
            durabilityValue.SetValue(ItemProperty.Type.Float, durability);
            OxygenDevice.setActualStore(currentCapacity - durability.Current);
            OxygenDevice.maxStoreValue -= durability.Default;
        }

        /// <summary>
        /// Counts the socket and lets the battery controller add the part at that socket index;
        /// removal mirrors this.
        /// </summary>
        public void AddPowerExtension(int socketIndex, DragBuilderPart DBP, IDragBuilder DB)
        {
            PowerExtension += 1;
            Enabler.batteryController.BatteryAdded(DBP, socketIndex);
        }

        public void RemovePowerExtension(int socketIndex, DragBuilderPart DBP, IDragBuilder DB)
        {
            PowerExtension -= 1;
            Enabler.batteryController.BatteryRemoved(DBP, socketIndex);
        }

        /// <summary>
        /// Only calls the base, which snaps the truck to the terrain and fills the battery.
        /// </summary>
        protected override void NewGame()
        {
            base.NewGame();
        }

        /// <summary>
        /// Runs the base load first, then branches on the save version. Versions below 18 use the
        /// V15 record with the hood forced closed, 18 to 24 go to LoadV18, 25 to 29 to LoadV25, and
        /// 30 or above to LoadV30; version 27, for example, runs LoadV25. GetES2Data uses the same
        /// thresholds, so each cast matches the record that was loaded.
        /// </summary>
        protected override void Load(LightVehicleDataES2 fromES2, AdditionalLightVehicleDataES2 additionalLightVehicleDataES2)
        {
            base.Load(fromES2, additionalLightVehicleDataES2);
            var v = DataManager.Instance.SaveFileManager.SaveVersion;
            switch (v)
            {
                case var value when value < 18:
                    MarsTruckDataES2_V15 data15 = fromES2 as MarsTruckDataES2_V15;
                    powerUpgrade.OnLoad(data15.powerUpgrade);
                    LightVehicleStateContext.SetStateOnLoad(data15.state);
                    Bucket.FromLoad(data15.marsTruckBucket);
                    ((MarsTruckEnabler)Enabler).ForceChangeHoodState(false);
                    break;
                case var value when value < 25:
                    LoadV18(fromES2);
                    break;
                case var value when value < 30:
                    LoadV25(fromES2);
                    break;
                default:
                    LoadV30(fromES2);
                    break;
            }
        }

        /// <summary>
        /// V18 records hold no hood state, so the hood is forced closed, and the oxygen store is
        /// emptied.
        /// </summary>
        protected void LoadV18(LightVehicleDataES2 fromES2)
        {
            MarsTruckDataES2_V18 dataH = fromES2 as MarsTruckDataES2_V18;
            powerUpgrade.OnLoad(dataH.powerUpgrade);
            OxygenDevice.setActualStore(0f);
            LightVehicleStateContext.SetStateOnLoad(dataH.state);
            Bucket.FromLoad(dataH.marsTruckBucket);
            ((MarsTruckEnabler)Enabler).ForceChangeHoodState(false);
        }
        
        /// <summary>
        /// Same as V18, but the hood state is restored from the record.
        /// </summary>
        protected void LoadV25(LightVehicleDataES2 fromES2)
        {
            MarsTruckDataES2_V25 dataH = fromES2 as MarsTruckDataES2_V25;
            powerUpgrade.OnLoad(dataH.powerUpgrade);
            OxygenDevice.setActualStore(0f);
            LightVehicleStateContext.SetStateOnLoad(dataH.state);
            Bucket.FromLoad(dataH.marsTruckBucket);
            ((MarsTruckEnabler)Enabler).ForceChangeHoodState(dataH.isHoodOpened);
        }

        /// <summary>
        /// Unlike V18 and V25, this branch leaves the oxygen store as it is.
        /// </summary>
        protected void LoadV30(LightVehicleDataES2 fromES2)
        {
            MarsTruckDataES2_V30 dataH = fromES2 as MarsTruckDataES2_V30;
            powerUpgrade.OnLoad(dataH.powerUpgrade);
            LightVehicleStateContext.SetStateOnLoad(dataH.state);
            Bucket.FromLoad(dataH.marsTruckBucket);
            ((MarsTruckEnabler)Enabler).ForceChangeHoodState(dataH.isHoodOpened);
        }

        /// <summary>
        /// The base battery save runs first. The inside flag is true when the local player's
        /// transform parent is this truck. The bucket record is built with -1 as its first
        /// argument.
        /// </summary>
        protected override void SaveGame()
        {
            base.SaveGame();
            
            MarsTruckEnabler enabler = (MarsTruckEnabler)Enabler;
            var data = new MarsTruckDataES2_V30(
                transform,
                GameController.LocalPlayer.transform.parent == transform, 
                enabler.batteryController,
                GetComponent<UnitVitals>(),
                enabler,
                enabler.BoardController,
                powerUpgrade,
                new RoverBucketES2_V15(-1, Bucket), vehicleReset, vehicleId,
                IsUnlocked);
            ES2.Save(data, Enabler.identifier + VehicleId);

            var additionalData = new AdditionalLightVehicleDataES2(vehicleReset);
            ES2.Save(additionalData, Enabler.identifier + VehicleId + "AdditionalData");
        }

        /// <summary>
        /// The key is the same for every version; only the record type read from it changes.
        /// </summary>
        protected override LightVehicleDataES2 GetES2Data()
        {
            switch (DataManager.Instance.SaveFileManager.SaveVersion)
            {
                case var value when value < 18:
                    return ES2.Load<MarsTruckDataES2_V15>(Enabler.identifier + VehicleId);
                case var value when value < 25:
                    return ES2.Load<MarsTruckDataES2_V18>(Enabler.identifier + VehicleId);
                case var value when value < 30:
                    return ES2.Load<MarsTruckDataES2_V25>(Enabler.identifier + VehicleId);
                default:
                    return ES2.Load<MarsTruckDataES2_V30>(Enabler.identifier + VehicleId);
            }
        }
    }
}
