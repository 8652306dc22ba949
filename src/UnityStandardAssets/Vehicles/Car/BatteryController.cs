/*
 * Tracks a vehicle's stored energy in two pools: a built-in reserve (currentEnergyInRover, capped
 * by initialMaxBatteryWorkingTime) and socketed battery parts, whose charge lives in each item's
 * "Durability" float as Current out of Default. RefreshBatteryInfo sums both pools into
 * currentBatteryLevel and MaxBatteryWorkingTime. Charging and draining go through SetBatteryLevel
 * or UnChargeBattery into ChangeBatteryCharge, which spreads the amount across the pools. Init
 * must run first: it links the SinglePowerDevice, listens for its gains, captures the built-in
 * capacity and fills the battery. With the upgrade unlocked, stored units are shown units divided
 * by batteryUpgradeMultiplier.
 */
using System;

using TMPro;

using UltimateSurvival;

using UnityEngine;
using UnityEngine.UI;

using Evlemex.OccupyMars.DragBuilder;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;

namespace UnityStandardAssets.Vehicles.Car
{
    [Serializable]
    public class BatteryController
    {
        #region classAndDelegates

        [Serializable]
        public class SpeedSetting
        {
            [HideInInspector] public float chargedSpeed;
            [HideInInspector] public float chargedTorque;
            public float maxUchargedSpeed;
            public float torqueUncharged;
        }
        public delegate void changeEnergyDel();
        #endregion
        #region standartVars
        /// <summary>
        /// Total capacity. Until InitializeTemps copies it, this holds only the built-in capacity;
        /// after each RefreshBatteryInfo it also includes every socketed battery's Default.
        /// </summary>
        [SerializeField] private float maxBatteryWorkingTime;
        [SerializeField] protected float currentBatteryLevel;
        protected SinglePowerDevice powerDevice;
        public SpeedSetting speedSetting;
        public bool isCharged;
        /// <summary>
        /// looseAllEnergy fires when a drain leaves the level at exactly 0; backEnergy fires when
        /// SetBatteryLevel raises a level of 0 to a positive target.
        /// </summary>
        public changeEnergyDel looseAllEnergy;
        public changeEnergyDel backEnergy;
        /// <summary>
        /// Indexed by socket index from BatteryAdded and BatteryRemoved; empty sockets stay null
        /// and every loop skips them.
        /// </summary>
        [SerializeField] protected DragBuilderPart[] batteriesInside = new DragBuilderPart[4];
        protected float maxEnergyInBatteries;
        protected float initialMaxBatteryWorkingTime;

        protected float currentEnergyInRover;
        protected float currentEnergyInBatteries;
        protected bool initializedTemps = false;
        protected bool batteryUpgradeUnlocked;
        protected float batteryUpgradeMultiplier;
        public float MaxBatteryWorkingTime
        {
            get
            {
                return maxBatteryWorkingTime;
            }
            set
            {
                maxBatteryWorkingTime = value;
            }
        }

        public DragBuilderPart[] BatteriesInside
        {
            get
            {
                return batteriesInside;
            }
        }

        #endregion

        public float CurrentBatteryLevel { get => currentBatteryLevel; }

        [SerializeField] protected VehicleType vehicleType;

        /// <summary>
        /// Save data set through SetData; BatteryAdded reads it only while DataManager.isLoadData
        /// is true.
        /// </summary>
        RoverBatteryDataES2_V33 batteryDataES2;

        /// <summary>
        /// InitializeTemps must run before SetBatteryToMaximum, so the built-in capacity is
        /// captured before batteries are added into MaxBatteryWorkingTime. Passing false suppresses
        /// the recharge-completed event for this initial fill.
        /// </summary>
        public virtual void Init(SinglePowerDevice powerDevice)
        {
            this.powerDevice = powerDevice;
            powerDevice.BatteryController = this;
            powerDevice.valueGainedPer10Min.AddChangeListener(OnEnergyGained);
            InitializeTemps();
            SetBatteryToMaximum(false);
        }

        private void InitializeTemps()
        {
            // A second Init would otherwise capture a MaxBatteryWorkingTime that already includes
            // battery capacity as the built-in capacity.
            if (initializedTemps == false)
            {
                initializedTemps = true;
                initialMaxBatteryWorkingTime = MaxBatteryWorkingTime;
                // The starting level is held entirely in the reserve; the battery pool is filled
                // in by the next RefreshBatteryInfo.
                currentEnergyInRover = currentBatteryLevel;
                currentEnergyInBatteries = 0; ;
            }
        }

        public virtual void Deinit()
        {
            if (powerDevice)
                powerDevice.valueGainedPer10Min.RemoveChangeListener(OnEnergyGained);
        }
        public virtual bool CanDrive()
        {
            if (currentBatteryLevel > 0)
            {
                return true;
            }
            return false;
        }

        public void OnEnergyGained()
        {
            float oldVal = GetBatteryLevel();
            // While the level is below capacity, the power device is told the battery is not
            // charged.
            if (!Mathf.Approximately(GetBatteryLevel(), MaxBatteryWorkingTime) && powerDevice)
                powerDevice.OnBatteryControllerUnCharged();
            {
                // A zero gain means no supply, so the charging indicator is turned off and nothing
                // is added.
                if (powerDevice.getValueGained() == 0)
                {
                    SetProcessCharge(false);
                    return;
                }
                currentBatteryLevel = Mathf.Clamp(currentBatteryLevel, 0, maxBatteryWorkingTime);
                if (!Mathf.Approximately(GetBatteryLevel(), MaxBatteryWorkingTime))
                {
                    SetProcessCharge(true);
                }
                else
                    SetProcessCharge(false);
                // Energy is added only while the power manager is calculating. With the upgrade, a
                // gain of 10 and a multiplier of 2 stores 5, and the event reports the actual
                // stored change scaled back (10 if not capped).
                if (MainTimeControler.powerManager.calculating)
                {
                    SetBatteryLevel(currentEnergyInRover + currentEnergyInBatteries + (batteryUpgradeUnlocked ? powerDevice.getValueGained() / batteryUpgradeMultiplier : powerDevice.getValueGained()), true);
                    MonoSingleton<GameEvents>.Instance.CallOnVehicleGetPower(vehicleType, batteryUpgradeUnlocked ? (GetBatteryLevel() - oldVal) * batteryUpgradeMultiplier : GetBatteryLevel() - oldVal);

                }
            }
        }

        /// <summary>
        /// A positive value fills: each pass takes the smallest free room among the non-full
        /// reserve and batteries, caps it at value divided by their count, and adds that step to
        /// each. For example, 30 with reserve room 10 and one battery with room 50 adds 10 to both,
        /// then 10 more to the battery. Passes stop when nothing had room, the value is spent, or
        /// passes reach the socket count. If nothing has room, UsedSockets is 0, float division
        /// gives infinity, no pool changes and Change ends the loop.
        /// </summary>
        protected void ChangeBatteryCharge(float value)
        {
            if (value > 0)
            {
                bool Change = true;
                for (int i = 0; i < batteriesInside.Length && Change && value > 0; i++)
                {
                    Change = false;
                    int UsedSockets = 0;
                    float maxSockedPossible = maxEnergyInBatteries;
                    if (!Mathf.Approximately(initialMaxBatteryWorkingTime, currentEnergyInRover))
                    {                    
                        maxSockedPossible = initialMaxBatteryWorkingTime - currentEnergyInRover;
                        Change = true;
                        UsedSockets++;
                    }
                    foreach (DragBuilderPart battery in batteriesInside)
                    {
                        if (battery != null)
                        {
                            var durability = battery.ItemToAdd.GetPropertyValue("Durability").Float;
                            if (!Mathf.Approximately(durability.Default, durability.Current))
                            {
                                if (durability.Default - durability.Current < maxSockedPossible)
                                {
                                    maxSockedPossible = durability.Default - durability.Current;
                                }
                                Change = true;
                                UsedSockets++;
                            }
                        }
                    }
                    maxSockedPossible = Mathf.Min(maxSockedPossible, value / UsedSockets);
                    if (!Mathf.Approximately(initialMaxBatteryWorkingTime, currentEnergyInRover))
                    {
                        currentEnergyInRover = Mathf.Min(currentEnergyInRover + maxSockedPossible, initialMaxBatteryWorkingTime);
                        value -= maxSockedPossible;
                    }
                    foreach (DragBuilderPart battery in batteriesInside)
                    {
                        if (battery != null)
                        {
                            var durability = battery.ItemToAdd.GetPropertyValue("Durability").Float;
                            if (!Mathf.Approximately(durability.Default, durability.Current))
                            {
                                durability.Current += maxSockedPossible;
                                value -= maxSockedPossible;
                                battery.ItemToAdd.GetPropertyValue("Durability").SetValue(UltimateSurvival.ItemProperty.Type.Float, durability);
                            }
                        }
                    }
                }
                // Any remainder goes into the reserve, capped at its capacity; the excess is
                // discarded.
                if (value > 0)
                {
                    currentEnergyInRover = Mathf.Min(currentEnergyInRover + value, initialMaxBatteryWorkingTime);
                }
                RefreshBatteryInfo(false);
            }
            else if (value < 0)
            {
                // A negative value drains the batteries in equal steps bounded by the emptiest
                // non-empty one. The reserve gives up energy only for the remainder, floored at 0.
                bool Change = true;
                for (int i = 0; i < batteriesInside.Length && Change && value < 0; i++)
                {
                    Change = false;
                    int UsedSockets = 0;
                    float maxSockedPossible = maxEnergyInBatteries;
                    foreach (DragBuilderPart battery in batteriesInside)
                    {
                        if (battery != null)
                        {
                            var durability = battery.ItemToAdd.GetPropertyValue("Durability").Float;
                            if (!Mathf.Approximately(0, durability.Current))
                            {
                                if (durability.Current < maxSockedPossible)
                                {
                                    maxSockedPossible = durability.Current;
                                }
                                Change = true;
                                UsedSockets++;
                            }
                        }
                    }
                    maxSockedPossible = Mathf.Min(maxSockedPossible, -value / UsedSockets);
                    foreach (DragBuilderPart battery in batteriesInside)
                    {
                        if (battery != null)
                        {
                            var durability = battery.ItemToAdd.GetPropertyValue("Durability").Float;
                            if (!Mathf.Approximately(0, durability.Current))
                            {
                                durability.Current -= maxSockedPossible;
                                value += maxSockedPossible;
                                battery.ItemToAdd.GetPropertyValue("Durability").SetValue(UltimateSurvival.ItemProperty.Type.Float, durability);
                            }
                        }
                    }
                }
                if (value < 0)
                {
                    currentEnergyInRover = Mathf.Max(currentEnergyInRover + value, 0);
                }
                RefreshBatteryInfo(false);
            }
        }

        public void UnChargeBattery(float value)
        {
            // A zero drain changes nothing, so no events or screen refresh happen.
            if (Mathf.Approximately(value, 0))
            {
                return;
            }
            if (batteryUpgradeUnlocked)
            {
                // With the upgrade, the drain is divided into stored units, as a gain is.
                value /= batteryUpgradeMultiplier;
            }
            if(powerDevice && value > 0)
                powerDevice.OnBatteryControllerUnCharged();
            ChangeBatteryCharge(-value);
            
            // Any drain clears the full flag, so the next SetBatteryToMaximum raises the
            // recharge-completed event again.
            isCharged = false;
            if (currentBatteryLevel == 0)
            {
                looseAllEnergy?.Invoke();
            }


            ShowOnScreen();
        }

        public void BatteryAdded(DragBuilderPart battery, int socketIndex)
        {
            batteriesInside[socketIndex] = battery;
            // During a load, the socket's saved charge is restored, capped at the battery's
            // Default.
            if (DataManager.isLoadData && batteryDataES2 != null)
            {
                LoadFromSave(socketIndex);
            }
            RefreshBatteryInfo();
        }

        public void BatteryRemoved(DragBuilderPart battery, int socketIndex)
        {
            batteriesInside[socketIndex] = null;
            RefreshBatteryInfo();
        }

        public void SetData(RoverBatteryDataES2_V33 batteryDataES2)
        {
            this.batteryDataES2 = batteryDataES2;
        }

        private void LoadFromSave(int socketIndex)
        {
            var durability = batteriesInside[socketIndex].ItemToAdd.GetPropertyValue("Durability").Float;
            
            durability.Current = Mathf.Min(batteryDataES2.currentCapacities[socketIndex], durability.Default);
            
            batteriesInside[socketIndex].ItemToAdd.GetPropertyValue("Durability").SetValue(UltimateSurvival.ItemProperty.Type.Float, durability);
        }

        /// <summary>
        /// Recomputes totals from the pools. For example, a built-in capacity of 100, a reserve of
        /// 40 and two batteries with Default 50 and Current 20 and 30 give a max of 200 and a level
        /// of 90.
        /// </summary>
        public virtual void RefreshBatteryInfo(bool invokeEvent = true)
        {
            maxEnergyInBatteries = 0f;
            currentEnergyInBatteries = 0f;
            foreach (DragBuilderPart battery in batteriesInside)
            {
                if (battery != null)
                {
                    UltimateSurvival.ItemProperty.Value durability;
                    durability = battery.ItemToAdd.GetPropertyValue("Durability");
                    currentEnergyInBatteries += durability.Float.Current;
                    maxEnergyInBatteries += durability.Float.Default;
                }
            }
            MaxBatteryWorkingTime = initialMaxBatteryWorkingTime + maxEnergyInBatteries;
            currentBatteryLevel = Mathf.Min(currentEnergyInBatteries + currentEnergyInRover, MaxBatteryWorkingTime);
            ShowOnScreen();
        }

        protected virtual void SetProcessCharge(bool value)
        {

        }

        protected virtual void ShowOnScreen()
        {

        }

        public void AccumulatorUpgradeUnlocked(float upgradeMultiplier)
        {
            batteryUpgradeMultiplier = upgradeMultiplier;
            batteryUpgradeUnlocked = true;
        }

        public void SetBatteryLevel(float value, bool firstCall = true)
        {
            // An at-or-over-capacity target on the first call goes through SetBatteryToMaximum.
            // That method calls back with firstCall false, so it cannot recurse; it fills by the
            // difference instead.
            if (value >= MaxBatteryWorkingTime & firstCall)
            {
                SetBatteryToMaximum();
                return;
            }

            if (currentBatteryLevel == 0 && value > 0)
            {
                backEnergy?.Invoke();
            }
            // Charge moves by the difference from the current pool sum: pools of 60 and a target
            // of 80 give +20, while a target of 50 drains 10.
            ChangeBatteryCharge(value - (currentEnergyInBatteries + currentEnergyInRover));
        }

        public void SetBatteryToMaximum(bool callEvent = true)
        {
            // The recharge-completed event is raised only when changing from not charged, and only
            // if callEvent is true.
            if (!isCharged & callEvent)
            {
                MonoSingleton<GameEvents>.Instance.CallOnVehicleRechargeCompleted(vehicleType);
            }
            SetBatteryLevel(maxBatteryWorkingTime, false);
            isCharged = true;
            if (powerDevice)
                powerDevice.OnBatteryControllerCharged();
        }

        public float GetBatteryLevel()
        {
            return currentBatteryLevel;
        }

        public float GetCurrentEnergyInRover()
        {
            return currentEnergyInRover;
        }

        public void SetCurrentEnergyInRover(float value)
        {
            // The reserve is clamped to the built-in capacity before totals and the screen are
            // refreshed.
            currentEnergyInRover = Mathf.Clamp(value, 0, initialMaxBatteryWorkingTime);
            RefreshBatteryInfo();
        }

        public float GetActualStoreToShow()
        {
            if (!batteryUpgradeUnlocked)
                return currentBatteryLevel;
            // Shown values undo the upgrade scaling: a stored 50 with a multiplier of 2 shows as
            // 100.
            return currentBatteryLevel * batteryUpgradeMultiplier;
        }

        public float GetMaxStoreToShow()
        {
            if (!batteryUpgradeUnlocked)
                return MaxBatteryWorkingTime;
            return MaxBatteryWorkingTime * batteryUpgradeMultiplier;
        }

    }
}
