/*
 * Models a charge store that fills up to a capacity and drains only in whole withdrawals. Flags
 * can freeze either direction. The solar subclass adds a fixed top-up that goes through the same
 * Charge path, so the scale factor, the rechargeable flag and the cap all apply to it as well.
 */
using System;

using UnityEngine;

namespace Evlemex.OccupyMars.DroneHelicopter.Batteries
{
    [Serializable]
    public class Battery : IBattery
    {
        [SerializeField]
        private float chargeCapacity;
        [SerializeField]
        private float chargeLevel;

        [Header("Additional")]
        [SerializeField]
        private float chargeScale = 1;
        [SerializeField]
        private bool isRechargeable = true;
        [SerializeField]
        private bool isConsumable = true;

        public bool IsRechargeable { get => isRechargeable; set => isRechargeable = value; }
        public bool IsConsumable { get => isConsumable; set => isConsumable = value; }

        /// <summary>
        /// This is a ratio, not a percent: 0.5 means half full.
        /// </summary>
        public float Percentage { get => (chargeLevel / chargeCapacity); }
        public float Amount { get => chargeLevel; }

        public void Charge(float amount)
        {
            if (amount < 0)
            {
                throw new ArgumentException("Charge amount cannot be less than 0");
            }
            if (!isRechargeable)
            {
                return;
            }

            // The amount is multiplied by chargeScale before the cap is applied. Example: capacity
            // 100, level 90, scale 2 and amount 10 give 110, which is clamped to 100.
            chargeLevel += chargeScale * amount;

            chargeLevel = Mathf.Min(chargeLevel, chargeCapacity);
        }

        public bool Consume(float amount)
        {
            // A request larger than the stored amount drains nothing and returns false. The caller
            // sees a refusal rather than a partial drain.
            if (amount > chargeLevel || !isConsumable)
            {
                return false;
            }

            chargeLevel -= amount;
            return true;
        }
    }

    [Serializable]
    public class SolarBattery : Battery
    {
        [Header("Solar")]
        [SerializeField]
        private float solarChargeAmount;
        public void ChargeFromSolar()
        {
            // Charge throws on a negative amount. Here the exception is logged instead of
            // propagated, so a negative solarChargeAmount only produces error logs.
            try
            {
                this.Charge(solarChargeAmount);
            }
            catch (Exception ex)
            {
                Debug.LogError("Exception caught: " + ex.Message);
                Debug.LogError("Stack Trace: " + ex.StackTrace);
            }
        }
    }
}
