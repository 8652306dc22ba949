/*
 * Models one building's power endpoint, a consumer or a producer, inside a section of the
 * electricity network. Day and night hourly rates live in the base device. The getters turn them
 * into per-10-minute amounts, cut solar output by dirt, and pick the day or night rate according
 * to whether the power manager can currently produce. Awake derives the night rate and waits for
 * build completion before the rates enter the power manager's statistics; OnEnable and OnDisable
 * register the device with that manager. Each update, doBeforeUpdate sets supply and
 * UpdateMethodNotStoreDeviceSetValuePart hands out the gained amount; an assigned battery
 * controller supplies storage figures and switches rates off and on, and state persists through
 * ES2 save and load events.
 */
using Mirror;
using System;
using System.Collections.Generic;
using System.Timers;
using UltimateSurvival;
using UltimateSurvival.HungerSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.Utility;
using UnityStandardAssets.Vehicles.Car;
using Evlemex.OccupyMars.BuildingRoomSystem;
using Evlemex.OccupyMars.FuseManagement;
using Evlemex.OccupyMars.Minimap;
using static UltimateSurvival.MonoSingleton<global::PlayerAndSuitParams>;
using Evlemex.OccupyMars.UI.Notification;
using ES2Types;
using static Evlemex.OccupyMars.ElecSubsSystem.BaseSingleDevice<Evlemex.OccupyMars.ElecSubsSystem.Electricity.SinglePowerDevice, Evlemex.OccupyMars.ElecSubsSystem.Electricity.SingleSectionManager, Evlemex.OccupyMars.ElecSubsSystem.Electricity.PowerDragCable, Evlemex.OccupyMars.ElecSubsSystem.Electricity.PowerHubManager, Evlemex.OccupyMars.ElecSubsSystem.Electricity.PowerContainer>;
using UltimateSurvivalMod;

namespace Evlemex.OccupyMars.ElecSubsSystem.Electricity
{
    public class SinglePowerDevice : BaseSingleDevice<SinglePowerDevice, SingleSectionManager, PowerDragCable, PowerHubManager, PowerContainer> , IPowerInfo
    {
        public delegate float StoreDelegate();

        /// <summary>
        /// Base hourly daytime rate. Wind scaling multiplies it and battery recharge restores it,
        /// while valuePerHour holds the live rate.
        /// </summary>
        [SerializeField]
        protected float initialValuePerHourDay;
        /// <summary>
        /// Base hourly night rate, used the same way as the daytime one for wind scaling and
        /// battery restore.
        /// </summary>
        [SerializeField]
        protected float initialValuePerHourNight;
        /// <summary>
        /// When this is set, all four storage getters below read from the battery instead of the
        /// base container.
        /// </summary>
        protected BatteryController batteryController;
        public bool isUsingWindEnergy = false;
        public bool isProductingEnergy = false;
        public bool isDisabled = false;
        /// <summary>
        /// If false, a consumer that gets less than its full 10-minute need passes the whole gained
        /// amount on to the stores instead of keeping the partial amount.
        /// </summary>
        [SerializeField]
        public bool takeValueEvenIfItIsLessThanRequired = false;
        /// <summary>
        /// Source of DirtLevel, used to cut solar output; while it is unassigned no dirt reduction
        /// is applied.
        /// </summary>
        [SerializeField]
        private UnitVitals unitVitals;
        /// <summary>
        /// Set once building completes, or at once in Awake when there is no build process. Save
        /// and load skip the device until then, so half-built devices write no record.
        /// </summary>
        private bool builded;

        /// <summary>
        /// Fraction of output lost at full dirt. With 0.9, a fully dirty panel keeps 10% of its
        /// rate.
        /// </summary>
        [RangeAttribute(0f, 1f)]
        public float MaxValueReduciton = 0.9f;
        public bool isUsingSolarEnergy = true;

        public float InitialValuePerHourDay { get => initialValuePerHourDay; set => initialValuePerHourDay = value; }
        public float InitialValuePerHourNight { get => initialValuePerHourNight; set => initialValuePerHourNight = value; }

        public override float getMaxStore()
        {
            if (batteryController != null)
            {
                return batteryController.MaxBatteryWorkingTime;
            }
            else
                return base.getMaxStore();
        }
        public override float getActualStore()
        {
            if (batteryController != null) { return batteryController.CurrentBatteryLevel; }
            else
                return base.getActualStore();
        }
        public override float getMaxStoreToShow()
        {
            if (batteryController != null) { return batteryController.GetMaxStoreToShow(); }
            else
                return base.getMaxStoreToShow();
        }
        public override float getActualStoreToShow()
        {
            if (batteryController != null) { return batteryController.GetActualStoreToShow(); }
            else
                return base.getActualStoreToShow();
        }

        /// <summary>
        /// A charged battery needs no more input, so both rates drop to zero.
        /// </summary>
        public void OnBatteryControllerCharged()
        {
            SetValuePerHourDay(0f);
            SetValuePerHourNight(0f);
        }
        /// <summary>
        /// Only acts when both rates are already zero, so a device that is still drawing power
        /// keeps its current rates.
        /// </summary>
        public void OnBatteryControllerUnCharged()
        {
            if (valuePerHourNight != 0f || valuePerHour != 0f) return;
            // When the first cable on the in hub leads to a section-type hub, the restored rates
            // are capped by that hub's target output. For example, a target of 4 with initial
            // rates of 10 by day and 6 by night gives 4 and 4.
            if (inHub.pluggedDragCable[0] != null && inHub.pluggedDragCable[0].secondDragCable.connectedHub != null && inHub.pluggedDragCable[0].secondDragCable.connectedHub.AddToSectionHubType)
            {
                float lowerValue = inHub.pluggedDragCable[0].secondDragCable.connectedHub.GetTargetOutputValue();
                SetValuePerHourDay(Mathf.Min(lowerValue, initialValuePerHourDay));
                SetValuePerHourNight(Mathf.Min(lowerValue, initialValuePerHourNight));
                return;
            }
            SetValuePerHourDay(GetInitialValuePerHourDay());
            SetValuePerHourNight(GetInitialValuePerHourNight());
        }
        /// <summary>
        /// Calls the base version, then reports whether PlayerAndSuitParams started charging the
        /// suit from this socket with Power as the substance.
        /// </summary>
        public override bool forceStartChargingSuit()
        {
            base.forceStartChargingSuit();
            return MonoSingleton<PlayerAndSuitParams>.Instance.StartChargingFromElecSubsSocketCoroutine<PowerDragCable, SinglePowerDevice, SingleSectionManager, PowerHubManager, PowerContainer>(getSubstance(), this);
        }
        /// <summary>
        /// Non-solar producers always charge the suit, and solar ones only while the power manager
        /// can produce. Consumers need a positive gained amount; every other case shows the
        /// no-power console message.
        /// </summary>
        public override void startChargingSuit()
        {
            if (isProductingEnergy)
            {
                if (!isUsingSolarEnergy)
                {
                    forceStartChargingSuit();
                    return;
                }
                else
                {
                    if (MainTimeControler.powerManager.canProduceEnergy)
                    {
                        forceStartChargingSuit();
                        return;
                    }
                    else
                    {
                        MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoPower));
                        return;
                    }
                }
            }
            if (getValueGained() > 0)
            {
                forceStartChargingSuit();
            }
            else
            {
                MonoSingleton<NotificationController>.Instance.PushConsoleMessage(Language.Get(KeyTranslation.NoPower));
            }
        }
        /// <summary>
        /// Null until Awake copies the starting rates, which happens after the night rate has been
        /// derived.
        /// </summary>
        public BatteryController BatteryController { get { return batteryController; } set { batteryController = value; } }
        public float? DefaultValuePerHour { get; private set; }
        public float? DefaultValuePerHourNight { get; private set; }

        /// <summary>
        /// Runs once, when the build completes, because it unsubscribes itself. The two flags keep
        /// a device's rates from being added to the manager's totals a second time.
        /// </summary>
        protected override void AddConsumeProductionToStatistics()
        {
            builded = true;
            BSBS.OnBuildComplete -= AddConsumeProductionToStatistics;
            if (!isConsume && !addedToMaxProduce)
            {
                MainTimeControler.powerManager.AddProduceSubstanceDay(SubstanceType.Power, valuePerHour);
                MainTimeControler.powerManager.AddProduceSubstanceNight(SubstanceType.Power, valuePerHourNight);
                addedToMaxProduce = true;
            }
            if (isConsume && !addedToMaxConsume)
            {
                MainTimeControler.powerManager.AddConsumeSubstanceDay(SubstanceType.Power, valuePerHour);
                MainTimeControler.powerManager.AddConsumeSubstanceNight(SubstanceType.Power, valuePerHourNight);
                addedToMaxConsume = true;
            }
        }
        /// <summary>
        /// Subtracts the current rates, so the manager's totals only balance if every rate change
        /// went through the Update methods below while the device was registered.
        /// </summary>
        protected override void RemoveConsumeProductionToStatistics()
        {
            if (addedToMaxProduce)
            {
                MainTimeControler.powerManager.RemoveProduceSubstanceDay(SubstanceType.Power, valuePerHour);
                MainTimeControler.powerManager.RemoveProduceSubstanceNight(SubstanceType.Power, valuePerHourNight);
            }
            if (addedToMaxConsume)
            {
                MainTimeControler.powerManager.RemoveConsumeSubstanceDay(SubstanceType.Power, valuePerHour);
                MainTimeControler.powerManager.RemoveConsumeSubstanceNight(SubstanceType.Power, valuePerHourNight);
            }
        }

        /// <summary>
        /// Adds only the difference between the new rate and the current valuePerHour, so this must
        /// run while the field still holds the old rate. For example, going from 10 to 7 adds -3.
        /// </summary>
        protected override void UpdateConsumeProductionToStatisticsDay(float value)
        {
            if (!isConsume && addedToMaxProduce)
            {
                MainTimeControler.powerManager.AddProduceSubstanceDay(SubstanceType.Power, value - valuePerHour);
            }
            if (isConsume && addedToMaxConsume)
            {
                MainTimeControler.powerManager.AddConsumeSubstanceDay(SubstanceType.Power, value - valuePerHour);
            }
        }

        /// <summary>
        /// Night counterpart of the daytime update; it adds the change against the current
        /// valuePerHourNight.
        /// </summary>
        protected override void UpdateConsumeProductionToStatisticsNight(float value)
        {
            if (!isConsume && addedToMaxProduce)
            {
                MainTimeControler.powerManager.AddProduceSubstanceNight(SubstanceType.Power, value - valuePerHourNight);
            }
            if (isConsume && addedToMaxConsume)
            {
                MainTimeControler.powerManager.AddConsumeSubstanceNight(SubstanceType.Power, value - valuePerHourNight);
            }
        }

        /// <summary>
        /// Changes this device's own rates by another device's needs. Pass recalculate as false to
        /// batch several changes before a single section Recalculate.
        /// </summary>
        public void AddPowerUsedByDevice(float requiredPowerDay, float requiredPowerNight, bool recalculate = true)
        {
            AddValuePerHourDay(requiredPowerDay);
            AddValuePerHourNight(requiredPowerNight);
            SingleSectionManager section = getSection();
            if (recalculate && section != null)
            {
                section.Recalculate();
            }
        }

        /// <summary>
        /// Applies the same change with negated amounts, so the section is recalculated in the same
        /// way.
        /// </summary>
        public void RemovePowerUsedByDevice(float requiredPowerDay, float requiredPowerNight, bool recalculate = true)
        {
            AddPowerUsedByDevice(-requiredPowerDay, -requiredPowerNight, recalculate);
        }


        public override SubstanceType getSubstance()
        {
            return SubstanceType.Power;
        }



        public void changeDisabled()
        {
            isDisabled = !isDisabled;
        }
        /// <summary>
        /// The device is disabled exactly when the fuse switch is off.
        /// </summary>
        public void changeDisabledFuse(Fuse fuse, int index)
        {
            isDisabled = !fuse.fuseSwitch.IsOn;
        }
        public void setDisabled(bool disabled)
        {
            isDisabled = disabled;
        }
        /// <summary>
        /// An hourly rate split into six 10-minute steps, so 12 per hour becomes 2 per step.
        /// </summary>
        public override float GetValuePer10MinNow()
        {
            return GetValuePerHourNow() / 6;
        }
        public override float GetValuePer10MinDay()
        {
            return GetValuePerHourDay() / 6;
        }
        public override float GetValuePer10MinNight()
        {
            return GetValuePerHourNight() / 6;
        }
        /// <summary>
        /// Uses the power manager's canProduceEnergy flag to choose between the day rate and the
        /// night rate.
        /// </summary>
        public override float GetValuePerHourNow()
        {
            if (MainTimeControler.powerManager.canProduceEnergy)
            {
                return GetValuePerHourDay();
            }else
            {
                return GetValuePerHourNight();
            }
        }
        /// <summary>
        /// Dirt only reduces producing solar devices that have unitVitals with dirt above zero.
        /// Every other device reports its raw rate.
        /// </summary>
        public override float GetValuePerHourDay()
        {
            if (canProducing() && isUsingSolarEnergy && unitVitals && unitVitals.DirtLevel > 0)
            {
                return ChangeVlaueByDirt(valuePerHour);
            } else
            {
                return valuePerHour;
            }
        }
        public override float GetValuePerHourNight()
        {
            if (canProducing() && isUsingSolarEnergy && unitVitals && unitVitals.DirtLevel > 0)
            {
                return ChangeVlaueByDirt(valuePerHourNight);
            }
            else
            {
                return valuePerHourNight;
            }
        }

        public float ElectricityUsedPerHourDay
        {
            get
            {
                if (!canConsuming())
                {
                    return 0f;
                }
                return valuePerHour;
            }
        }
        /// <summary>
        /// A night rate left at its default follows the daytime use instead of the stored field.
        /// </summary>
        public float ElectricityUsedPerHourNight
        {
            get
            {
                if (!canConsuming())
                {
                    return 0f;
                }
                if (valuePerHourNightDefaultInit)
                {
                    return ElectricityUsedPerHourDay;
                }
                return valuePerHourNight;
            }
        }

        public float ElectricityGeneratedPerHourDay
        {
            get
            {
                if (!canProducing())
                {
                    return 0f;
                }
                return valuePerHour;
            }
        }
        /// <summary>
        /// With a default-initialised night rate, solar producers give 0 at night and other
        /// producers give their day rate, which matches what Awake derives.
        /// </summary>
        public float ElectricityGeneratedPerHourNight
        {
            get
            {
                if (!canProducing())
                {
                    return 0f;
                }
                if (valuePerHourNightDefaultInit)
                {
                    return isUsingSolarEnergy ? 0f : valuePerHour;
                }
                return valuePerHourNight;
            }
        }

        /// <summary>
        /// The rate is scaled by 1 - r + r*(1 - dirt) and rounded to one decimal. With r = 0.9 and
        /// dirt 0.5 the factor is 0.55, so 10 becomes 5.5; at dirt 1 the factor is 0.1.
        /// </summary>
        private float ChangeVlaueByDirt(float value)
        {
            value = value * (1 - MaxValueReduciton + MaxValueReduciton * (1f-unitVitals.DirtLevel));
            value = Mathf.Round(value * 10f) / 10f;
            return value;
        }

        protected override void Awake()
        {
            // Derives the night rate when it was left at its default: 0 for solar producers and
            // equal to the day rate for everything else. This must happen before the defaults are
            // captured below.
            if (valuePerHourNightDefaultInit)
            {
                if (canProducing())
                {
                    if (isUsingSolarEnergy)
                    {
                        valuePerHourNight = 0;
                    }
                    else
                    {
                        valuePerHourNight = valuePerHour;
                    }
                }
                else
                {
                    valuePerHourNight = valuePerHour;
                }
            }
            // The build process may sit on this object or on a parent. Without one, the device
            // counts as built immediately.
            BSBS = this.GetComponent<BuildStepByStep>();
            if(BSBS == null)
            {
                BSBS = this.GetComponentInParent<BuildStepByStep>();
            }
            if (BSBS)
            {
                BSBS.OnBuildComplete += AddConsumeProductionToStatistics;
            }else 
            {
                builded = true;
            }
            DefaultValuePerHour = valuePerHour;
            DefaultValuePerHourNight = valuePerHourNight;
        }

        public override void OnEnable()
        {
            AddToManger();
        }
        /// <summary>
        /// Outside scene unloading, the gained amount is cleared before the device leaves the
        /// manager.
        /// </summary>
        public override void OnDisable()
        {
            if (!DataManager.Instance.DuringSceneUnloading)
            {
                setValueGained(0);
            }
            RemoveFromManager();
        }
        /// <summary>
        /// isConsume must be unchanged since AddToManger, or the removal targets the other list.
        /// </summary>
        public override void RemoveFromManager()
        {
            if (isConsume)
            {
                MainTimeControler.powerManager.RemoveCurrentConnectedDevice(this);
            }
            else
            {
                MainTimeControler.powerManager.RemoveCurrentConnectedSource(this);
            }
            setValueGained(0f);
        }
        public override void AddToManger()
        {
            if (isConsume)
            {
                MainTimeControler.powerManager.AddCurrentConnectedDevice(this);
            }
            else
            {
                MainTimeControler.powerManager.AddCurrentConnectedSource(this);
            }
        }

        /// <summary>
        /// Saves subscribe here only for devices with a custom save id; SubscribeSaveActions covers
        /// the default case. Loading waits for the event that fires after buildings are loaded.
        /// </summary>
        public void Start()
        {
            if (!useDefaultSave) DataManager.OnSaveData += OnSave;
            DataManager.OnLoadDataAfterBuildings += OnLoad;
        }

        public void npcBuildingMission()
        {
            if (TutorialController.Instance.currID == 38)
            {
                TutorialController.Instance.checkNpcCounter();
            }
        }
        /// <summary>
        /// Builds an ES2 file?tag key, so every record lives in the BuildingSpecificData file under
        /// its own tag. Devices that share an id need different AdditionalPositionSaveId values.
        /// </summary>
        private string GetSaveIdentifier()
        {
            string id;
            if (useDefaultSave)
            {
                id = ID.ToString();
            }
            else
            {
                id = getNotDefualtSaveId();
            }
            return "BuildingSpecificData?tag=" + id + "SPDPar" + AdditionalPositionSaveId;
        }
        /// <summary>
        /// Restores the rates through the setters rather than the fields. Devices with a custom
        /// save id also register their in hub (or their out hub when there is no in hub) under that
        /// id, replacing any earlier entry.
        /// </summary>
        public void OnLoad()
        {
            if (!builded) return;
            try
            {
                if (ES2.Exists(GetSaveIdentifier()))
                {
                    SinglePowerDeviceES2 save = ES2.Load<SinglePowerDeviceES2>(GetSaveIdentifier());
                    isDisabled = save.isDisabled;
                    SetValuePerHourDay(save.valuePerHour);
                    SetValuePerHourNight(save.valuePerHourNight);
                    if (!useDefaultSave)
                    {
                        if (inHub)
                        {
                            if (MainTimeControler.powerManager.notDefaultSaveHubs.ContainsKey(getNotDefualtSaveId()))
                            {
                                MainTimeControler.powerManager.notDefaultSaveHubs[getNotDefualtSaveId()] = inHub;
                            }
                            else
                            {
                                MainTimeControler.powerManager.notDefaultSaveHubs.Add(getNotDefualtSaveId(), inHub);
                            }
                        }else if (outHub)
                        {
                            if (MainTimeControler.powerManager.notDefaultSaveHubs.ContainsKey(getNotDefualtSaveId()))
                            {
                                MainTimeControler.powerManager.notDefaultSaveHubs[getNotDefualtSaveId()] = outHub;
                            }
                            else
                            {
                                MainTimeControler.powerManager.notDefaultSaveHubs.Add(getNotDefualtSaveId(), outHub);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Exception caught: " + e.Message);
                Debug.LogError("Stack Trace: " + e.StackTrace);
            }
           
        }
        public void OnSave()
        {
            if (!builded) return;
            try
            {
                // The snapshot holds both rates and the disabled flag.
                SinglePowerDeviceES2 save = new SinglePowerDeviceES2(this);
                ES2.Save(save, GetSaveIdentifier());
            }
            catch(Exception e)
            {
                Debug.LogError("Exception caught: " + e.Message);
                Debug.LogError("Stack Trace: " + e.StackTrace);
            }
        }


        public void afterPowerConsume()
        {
            if(section) section.wasInsectedInHour = false;
        }

        /// <summary>
        /// Unsubscribing a handler that was never added has no effect, so both removals are made
        /// whichever save mode is in use.
        /// </summary>
        void OnDestroy()
        {
            DataManager.OnLoadDataAfterBuildings -= OnLoad;
            DataManager.OnSaveData -= OnSave;
            RemoveConsumeProductionToStatistics();
        }

        #region Overrides of BaseSingleDevice<SinglePowerDevice,SingleSectionManager,PowerDragCable,PowerHubManager,PowerContainer>
        /// <summary>
        /// Only producers act here. Solar supply follows canProduceEnergy and other producers
        /// always supply; the produced event is skipped when onlyCalculate is set.
        /// </summary>
        public override void doBeforeUpdate(bool onlyCalculate = false)
        {
            if (!isConsume)
            {
                if (isUsingSolarEnergy)
                {
                    setSupply(MainTimeControler.powerManager.canProduceEnergy);
                    if (!onlyCalculate && MainTimeControler.powerManager.canProduceEnergy)
                    {
                        MonoSingleton<GameEvents>.Instance.CallOnSubstanceProduced(SubstanceType.Power, GetValuePer10MinNow());
                    }
                }
                else
                {
                    setSupply(true);
                    if (!onlyCalculate)
                    {
                        MonoSingleton<GameEvents>.Instance.CallOnSubstanceProduced(SubstanceType.Power, GetValuePer10MinNow());
                    }
                }
                // Wind devices rescale from their initial rates on every update, so an initial 10
                // with a wind ratio of 0.4 gives 4. The produced event above still used the
                // previous rate.
                if (isUsingWindEnergy)
                {
                    SetValuePerHourDay(initialValuePerHourDay * MonoSingleton<WindManager>.Instance.WindRatio);
                    SetValuePerHourNight(initialValuePerHourNight * MonoSingleton<WindManager>.Instance.WindRatio);
                }
            }
        }
        #endregion

        #region Overrides of MapDevice

        /// <summary>
        /// A producer shows its rate, or "0.0 / rate" without supply. A consumer shows the gained
        /// amount times 6, turning a 10-minute amount into an hourly one, over its need: gaining
        /// 0.5 against 4 shows "3.00 / 4.00". A zero rate hides the field.
        /// </summary>
        public void setMapDetailedInfoOnlyPower(PieceVitals vitals, BasePanel basePanel)
        {
            if (canProducing())
            {
                if (haveSupply())
                {
                    basePanel.BuildingInfoPanel.SetValuePowerText(true, GetValuePerHourNow().ToString("F2"));
                }
                else
                {
                    basePanel.BuildingInfoPanel.SetValuePowerText(true, "0.0 / " + (GetValuePerHourNow()).ToString("F2"));
                }
            }
            else
            {
                if(GetValuePerHourNow() != 0)
                basePanel.BuildingInfoPanel.SetValuePowerText(true, (getValueGained()*6).ToString("F2") + " / " + GetValuePerHourNow().ToString("F2"));
                else basePanel.BuildingInfoPanel.SetValuePowerText(false, "");
            }
            basePanel.BuildingInfoPanel.SetValueMagazinePowerText(false, "");
        }

        public override void setMapDetailedInfo(PieceVitals vitals, BasePanel basePanel)
        {
            setMapDetailedInfoOnlyPower(vitals, basePanel);
            basePanel.BuildingInfoPanel.SetValueWaterText(false, "");
            basePanel.BuildingInfoPanel.SetValueOxygenText(false, "");
            basePanel.BuildingInfoPanel.SetValueMethaneText(false, "");
            basePanel.BuildingInfoPanel.SetValueMagazinePowerText(false, "");
            vitals.setMapDetailedInfoHideStorage(vitals, basePanel);
        }

        /// <summary>
        /// Producers are fully coloured or uncoloured by supply. Consumers are coloured by the
        /// share of their 10-minute need they received, so 1 of 2 gives 0.5.
        /// </summary>
        public override void spriteEnergy(PieceVitals vitals)
        {
            if (canProducing())
            {
                if (haveSupply())
                {
                    vitals.spriteColorFromParameter(1);
                }
                else
                {
                    vitals.spriteColorFromParameter(0);
                }
            }
            else
            {
                if (GetValuePerHourNow() != 0)
                {
                    vitals.spriteColorFromParameter(getValueGained() / GetValuePer10MinNow());
                }
                else
                {
                    vitals.spriteNoColor();
                }
            }
        }

        public override void spriteOxygen(PieceVitals vitals)
        {
            vitals.spriteNoColor();
        }

        public override void spriteWater(PieceVitals vitals)
        {
            vitals.spriteNoColor();
        }
        #endregion

        #region Overrides of BaseSingleDevice<SinglePowerDevice,SingleSectionManager,PowerDragCable,PowerHubManager,PowerContainer>

        /// <summary>
        /// The device takes at most its 10-minute need. Whatever is left over is shared out among
        /// the stores in proportion to their values. For example, gaining 5 against a need of 3
        /// leaves 2, and stores valued 1 and 3 receive 0.5 and 1.5.
        /// </summary>
        protected override void UpdateMethodNotStoreDeviceSetValuePart(ref List<BaseElecSubsManager<PowerDragCable, SinglePowerDevice, SingleSectionManager, PowerHubManager, PowerContainer>.StoreDevices> storeDevices, ref float gainedValue, bool onlyCalculate)
        {
            float takenValue = Mathf.Clamp(gainedValue, 0, GetValuePer10MinNow());
            setValueGained(takenValue);
            callSupplyEvent();
            if (!onlyCalculate)
            {
                // A partial amount is reported through setValueGained but is then treated as not
                // taken, so the full gained amount flows to the stores.
                if (takenValue < GetValuePer10MinNow() && !takeValueEvenIfItIsLessThanRequired)
                {
                    takenValue = 0f;
                }
                float remainingValue = gainedValue - takenValue;
                float storeValuesSum = 0f;
                for (int i = 0; i < storeDevices.Count; i++)
                {
                    storeValuesSum += storeDevices[i].value;
                }
                if (storeValuesSum != 0 && remainingValue != 0)
                {
                    for (int i = 0; i < storeDevices.Count; i++)
                    {
                        float valueToSet = storeDevices[i].value / storeValuesSum * remainingValue;
                        storeDevices[i].unit.setActualStore(storeDevices[i].unit.getActualStore() + valueToSet);
                    }
                }
            }
        }

        #endregion

        #region Overrides of BaseSingleDevice<SinglePowerDevice,SingleSectionManager,PowerDragCable,PowerHubManager,PowerContainer>

        public override int SetId()
        {
            return MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.GetID(this);
        }

        /// <summary>
        /// Stores the given id first, then returns what the SaveIDManager gives for this device.
        /// </summary>
        public override int SetId(int id)
        {
            ID = id;
            return MonoSingleton<GameControllerSecond>.Instance.SaveIDManager.GetID(this);
        }

        public override void SubscribeSaveActions()
        {
            DataManager.OnSaveData += OnSave;
        }

        public override float GetInitialValuePerHourDay()
        {
            return initialValuePerHourDay;
        }
        public override float GetInitialValuePerHourNight()
        {
            return initialValuePerHourNight;
        }


        /// <summary>
        /// ContextMenu entries let these debug helpers be run from the component's menu in the
        /// Unity inspector.
        /// </summary>
        [ContextMenu("ShowConnected")]
        public override void showConnectingWith()
        {
            base.showConnectingWith();
        }

        [ContextMenu("ShowConnectedWithSections")]
        public override void showConnectingWithSections()
        {
            base.showConnectingWithSections();
        }

        [ContextMenu("energyCanGet")]
        public void showHowManyEnergyCanGt()
        {
            Debug.Log(HowManyValueCanGet.Get());
        }

        [ContextMenu("showEnergyGained")]
        public void showEnergyGained()
        {
            Debug.Log(valueGainedPer10Min.Get());
        }
        #endregion
    }
}
