/*
 * Converts battery drain into a power level and runs a visual hook. Init must supply a battery:
 * without one, On does nothing and Update returns at once. Successful draws ramp the level toward
 * 1; failed draws, or a disabled engine, let it decay toward 0.
 */
using System;
using Evlemex.OccupyMars.DroneHelicopter.Batteries;

using Sirenix.OdinInspector;

using UnityEngine;

namespace Evlemex.OccupyMars.DroneHelicopter.Engines
{
    [Serializable]
    public abstract class Engine : IEngine
    {
        [SerializeField]
        protected VisualizationType visualisationType = VisualizationType.Yes;

        [SerializeField]
        protected float powerConsumption;
        [SerializeField]
        protected float powerIdleConsumption;

        [Header("Additional")]
        [SerializeField]
        protected float powerGainSpeed = 1f;
        [SerializeField]
        protected float powerLossSpeed = 0.2f;

        protected IBattery battery;
        protected GameObject owner;

        protected float powerPotential;
        protected float powerLevel;

        public VisualizationType Visualisation
        {
            get => visualisationType;
            set => visualisationType = value;
        }

        public float CustomParameter { get; set; }

        public float PowerPotential
        {
            get => powerPotential;
            set
            {
                // Requests outside 0..1, or made while the engine is off, are dropped and the old
                // value is kept rather than clamped.
                if (!Enabled || value < 0f || value > 1f)
                {
                    return;
                }
                powerPotential = value;
            }
        }

        public float AbsolutePower
        {
            get => powerLevel;
        }

        /// <summary>
        /// Example: level 0.8 with potential 0.5 gives 0.4.
        /// </summary>
        public float PowerOutput
        {
            get => powerLevel * powerPotential;
        }

        public bool Enabled { get; private set; }

        public void Update()
        {
            if (battery == null)
            {
                return;
            }

            // The draw is potential 0.5 × consumption 10 × 0.02 s = 0.1; at zero potential with an
            // idle value of 0.2 it is 0.04. A disabled engine draws nothing.
            bool batteryCanConsume = Enabled && battery.Consume(((PowerPotential != 0 ? PowerPotential : powerIdleConsumption) * powerConsumption) * Time.deltaTime);
            if (batteryCanConsume && powerLevel < 1f)
            {
                // With powerGainSpeed 1, the level rises from 0 to 1 in one second; with
                // powerLossSpeed 0.2, the decay from 1 takes five seconds.
                powerLevel += powerGainSpeed * Time.deltaTime;
                if (powerLevel > 1f)
                {
                    powerLevel = 1f;
                }
            }
            else if (!batteryCanConsume && powerLevel > 0f)
            {
                powerLevel -= powerLossSpeed * Time.deltaTime;
                if (powerLevel < 0f)
                {
                    powerLevel = 0f;
                }
            }

            if (visualisationType == VisualizationType.Yes)
            {
                OnVisualization();
            }
            else if (visualisationType == VisualizationType.Custom)
            {
                OnCustomVisualization();
            }
        }

        public void On()
        {
            if (battery == null)
            {
                return;
            }

            Enabled = true;
        }

        public void Off()
        {
            // Off also zeroes the request, so after the next On the engine runs at idle draw until
            // a new potential is set.
            Enabled = false;
            powerPotential = 0f;
        }

        public virtual void Init(GameObject owner, IBattery battery)
        {
            this.battery = battery;
            this.owner = owner;
        }

        public abstract void OnVisualization();
        public abstract void OnCustomVisualization();
    }

}
