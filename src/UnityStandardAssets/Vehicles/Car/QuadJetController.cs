using System;

using UltimateSurvival;

using UnityEngine;

using Evlemex.OccupyMars.DragBuilder;

namespace UnityStandardAssets.Vehicles.Car
{
    /// <summary>
    /// The jet ramps the speed cap and force between their min and max over usageTime. It heats
    /// while in use and cools while resting. At temperature 1 it cuts out and stays locked until
    /// the temperature falls below 0.5.
    /// </summary>
    [Serializable]
    public class QuadJetController
    {
        [SerializeField] ParticleSystem jetParticles;

        [SerializeField] DragBuilderStatic quadJetDragBuilder;

        public float temperatureRisingSpeed = 0.2f, jetCoolDownSpeed = 0.1f;

        QuadScreenController screenController;

        QuadEnabler enabler;

        public float usageTime;

        public bool isJetInstalled, isJetInUse, isOverheaten;

        public float ovearheatToUsageRatio, jetTemperature,
        jetTemperatureAtMoment, currentMaxSpeed,
        maxPossibleMaxSpeed, minPossibleMaxSpeed;
        [HideInInspector]
        public float maxSpeedAtMoment;
        public float currentForce,
        maxPossibleForce, minPossibleForce;
        [HideInInspector]
        public float forceAtMoment;
        public float startTime;


        public void Init(QuadEnabler enabler,
        QuadScreenController screenController)
        {
            this.screenController = screenController;
            Init(enabler);
        }

        /// <summary>
        /// Initiates jet and controller.
        /// </summary>
        /// <param name="enabler">What QuadEnabler controls jet.</param>
        public void Init(QuadEnabler enabler)
        {
            this.enabler = enabler;
            JetUpgradeInstallation(isJetInstalled);
            currentMaxSpeed = minPossibleMaxSpeed;
            jetTemperature = 0f;
            isOverheaten = false;
            // screenController is used here, so it must already be set, as the two-argument Init
            // does.
            screenController.OnOverheat(false);
        }

        /// <summary>
        /// Control if jet should be working or relaxing.
        /// </summary>
        public void UpdateJet()
        {
            if (!isJetInstalled)
            {
                return;
            }
            // Values are clamped before the ramp so the Lerp endpoints stay inside the limits.
            LimitForces();
            CheckOverheatCondition();
            if (isJetInUse)
            {
                CalculateDuringJetUsage();
            }
            else
            {
                CalculateDurignJetRest();
            }
        }

        /// <summary>
        /// Implement jet workview to quad.
        /// </summary>
        /// <param name="status">If installation works well.</param>
        public void JetUpgradeInstallation(bool status)
        {
            isJetInstalled = status;
            screenController.OnJetActivate(status);
        }

        /// <summary>
        /// Fix all currends to jetAtMoment variables, set Quad into jet increasing forces mode
        /// </summary>
        public void ActivateJet()
        {
            // Needs at least one socket, and a part in socket 0.
            if (!quadJetDragBuilder.GetSockets()[0].AddedPart)
            {
                Debug.Log("=== Cannot activate jet if no DragBuilderStatic part was added.");
                return;
            }
            if (isJetInUse || isOverheaten || !isJetInstalled)
            {
                return;
            }
            // Start values are snapshotted so the Lerp runs from where the ramp began, not from
            // values that change every step.
            startTime = Time.time;
            maxSpeedAtMoment = currentMaxSpeed;
            forceAtMoment = currentForce;
            jetTemperatureAtMoment = jetTemperature;
            isJetInUse = true;
            jetParticles.Play();
        }

        /// <summary>
        /// Fix all currend values to jetAtMoment variables, set quad into jet decreasing forces mode.
        /// </summary>
        public void DeactivateJet()
        {
            maxSpeedAtMoment = currentMaxSpeed;
            forceAtMoment = currentForce;
            jetTemperatureAtMoment = jetTemperature;
            startTime = Time.time;
            isJetInUse = false;
            jetParticles.Stop();
        }

        /// <summary>
        /// Normalizes value into range (0,1)
        /// </summary>
        /// <param name="atMoment">Given value.</param>
        /// <param name="maxLimit">Maximum possible value for atMoment.</param>
        /// <param name="minLimit">Minimum possible value for atMoment.</param>
        public float CalculateNormalization(float atMoment, float maxLimit, float minLimit)
        {
            // The 0.001 margin keeps the result strictly between 0 and 1, so the ramp durations
            // below never reach zero. It returns the share still left to max: min 10, max 30, at
            // 20 gives 0.5.
            atMoment = Mathf.Clamp(atMoment, minLimit + 0.001f, maxLimit - 0.001f);
            float start_to_atMoment = atMoment - minLimit;
            float start_to_end = maxLimit - minLimit;
            return (start_to_end - start_to_atMoment) / start_to_end;
        }

        /// <summary>
        /// Increase max speed and forces from current val to maxPossible val for 'usageTime' seconds.
        /// </summary>
        public void CalculateDuringJetUsage()
        {
            // Duration scales with the distance left. With usageTime 4 and a start halfway, full
            // speed is reached after 2 s.
            currentMaxSpeed = Mathf.Lerp(maxSpeedAtMoment, maxPossibleMaxSpeed, (Time.time - startTime) / (usageTime * CalculateNormalization(maxSpeedAtMoment, maxPossibleMaxSpeed, minPossibleMaxSpeed)));
            currentForce = Mathf.Lerp(forceAtMoment, maxPossibleForce, (Time.time - startTime) / (usageTime * CalculateNormalization(forceAtMoment, maxPossibleForce, minPossibleForce)));
            enabler.AddExternalForwardForces(currentForce);
            // Heating is linear: at 0.2 per second, a cold jet overheats after 5 s of continuous
            // use.
            jetTemperature += Time.deltaTime * temperatureRisingSpeed;
        }

        /// <summary>
        /// Refresh max speed and forces from current val to minPossible val for 'usageTime' seconds.
        /// </summary>
        public void CalculateDurignJetRest()
        {
            // Rest duration scales with the distance already covered, so dropping from near max
            // takes close to the full usageTime.
            currentMaxSpeed = Mathf.Lerp(maxSpeedAtMoment, minPossibleMaxSpeed, (Time.time - startTime) / (usageTime * (1 - CalculateNormalization(maxSpeedAtMoment, maxPossibleMaxSpeed, minPossibleMaxSpeed))));
            currentForce = Mathf.Lerp(forceAtMoment, minPossibleForce, (Time.time - startTime) / (usageTime * (1 - CalculateNormalization(forceAtMoment, maxPossibleForce, minPossibleForce))));
            // Cooling is exponential and frame-based, and never quite reaches 0. At 0.1 per
            // second, falling from 1 to 0.5 takes about 7 s.
            jetTemperature = Mathf.Lerp(jetTemperature, 0, jetCoolDownSpeed * Time.deltaTime);
        }
        /// <summary>
        /// Clamps all values in jet usages methods.
        /// </summary>
        public void LimitForces()
        {
            currentMaxSpeed = Mathf.Clamp(currentMaxSpeed, minPossibleMaxSpeed, maxPossibleMaxSpeed);
            maxSpeedAtMoment = Mathf.Clamp(maxSpeedAtMoment, minPossibleMaxSpeed, maxPossibleMaxSpeed);
            forceAtMoment = Mathf.Clamp(forceAtMoment, minPossibleForce, maxPossibleForce);
            currentForce = Mathf.Clamp(currentForce, minPossibleForce, maxPossibleForce);
            // At full force the speed cap snaps to its maximum.
            if (Mathf.Approximately(currentForce, maxPossibleForce))
            {
                currentMaxSpeed = maxPossibleMaxSpeed;
            }
        }

        /// <summary>
        /// Check if jet is overheated.
        /// </summary>
        private void CheckOverheatCondition()
        {
            screenController.OnJetTemperatureChange(jetTemperature);
            // The jet is switched off only on the step that crosses into overheat; it unlocks once
            // below 0.5.
            if (jetTemperature >= 1f)
            {
                if (!isOverheaten)
                {
                    DeactivateJet();
                    screenController.OnOverheat(true);
                }
                isOverheaten = true;
            }
            if (isOverheaten && jetTemperature < 0.5f)
            {
                screenController.OnOverheat(false);
                isOverheaten = false;
            }
        }
    }
}
