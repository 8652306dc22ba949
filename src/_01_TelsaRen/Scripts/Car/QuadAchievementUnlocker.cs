/*
 * Checks a vehicle on each physics step and unlocks a rocket-jump achievement once the player is
 * in the vehicle with a jet installed, stays airborne and keeps above a speed threshold for longer
 * than timeToFly seconds. A separate public method unlocks a different achievement directly. Other
 * code sets IsJetInstalled.
 */
using PELLANOR.VehiclePhysics2;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

namespace _01_TelsaRen.Scripts.Car
{
    public class QuadAchievementUnlocker : MonoBehaviour
    {
        [SerializeField]
        private VehicleController vehicleController;
        
        [SerializeField]
        private QuadScreenController quadScreenController;
        
        [SerializeField]
        private float timeToFly = 1.2f;
        
        [SerializeField]
        private int minSpeed = 65;
        
        private bool isJetInstalled;
        /// <summary>
        /// Airborne time built up over qualifying steps; it goes back to zero whenever any
        /// condition fails, so the flight has to be unbroken.
        /// </summary>
        private float flyTime;
        
        /// <summary>
        /// Once this is set, TryToUnlockAchievement returns at once for the rest of this
        /// component's life, so the unlock happens at most once.
        /// </summary>
        private bool wasUnlocked;

        public bool IsJetInstalled
        {
            get => isJetInstalled;
            set => isJetInstalled = value;
        }

        private void FixedUpdate()
        {
            TryToUnlockAchievement();
        }


        public void UnlockAllWheelTroubleAchievements()
        {
            UltimateSurvivalMod.GameControllerSecond.Achievements.UnlockAchievement(Achievement.NEW_ACHIEVEMENT_ALL_WHEEL_TROUBLE);
        }

        private void TryToUnlockAchievement()
        {
            if (wasUnlocked)
                return;
            
            if (UltimateSurvival.MonoSingleton<UltimateSurvivalMod.GameControllerSecond>.Instance.PlayerState1 != UltimateSurvivalMod.GameControllerSecond.PlayerState.Vehicle)
                return;
            
            // Speed is multiplied by displaySpeedMultiplier before it is compared with minSpeed,
            // so minSpeed is in the displayed unit. In FixedUpdate, Time.deltaTime is the fixed
            // step; with the default 1.2 s and a 0.02 s step, about 60 qualifying steps in a row
            // are needed.
            if (vehicleController.IsFullyGrounded() == false && isJetInstalled &&  vehicleController.Speed * PELLANOR.VehiclePhysics2.Vehicle.displaySpeedMultiplier > minSpeed)
            {
                flyTime += Time.deltaTime;

                if (flyTime > timeToFly)
                {
                    UltimateSurvivalMod.GameControllerSecond.Achievements.UnlockAchievement(Achievement.NEW_ACHIEVEMENT_ROCKET_JUMP);
                    wasUnlocked = true;
                }
            }
            else
            {
                flyTime = 0f;
            }
        }
    }
}
