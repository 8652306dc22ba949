// Stand-in for the engine maker's standard assets, UnityStandardAssets.Vehicles.Car parts the game's changed copies in src/ do not hold (CarDriveType, SpeedType, WheelEffects): wheel effects hold their skid/flight state; no particles or sound are made.
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    public enum CarDriveType { FrontWheelDrive, RearWheelDrive, FourWheelDrive }

    public enum SpeedType { MPH, KPH }

    public class WheelEffects : MonoBehaviour
    {
        private bool playingAudio;
        private bool inFlight;

        public bool PlayingAudio => playingAudio;

        /// <summary>The wheel left the ground: its skid sound stops.</summary>
        public void DuringFlight()
        {
            inFlight = true;
            playingAudio = false;
        }

        public void OnGround()
        {
            inFlight = false;
        }
    }
}

namespace UnityStandardAssets.Vehicles.Vehicle { }
