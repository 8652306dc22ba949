using Mirror;
using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// Plain save record for the player's day cycle. The empty constructor allows creation before
    /// the fields are assigned.
    /// </summary>
    public class PlayerDayCycleES2_V13
    {
        public int hoursAwake;
        public float forceFulness;
        public bool isDustMaskEnabled;
        public float sleepModeFactor;

        public PlayerDayCycleES2_V13()
        {
        }

        public PlayerDayCycleES2_V13(int hoursAwake, float forceFulness, bool isDustMaskEnabled, float sleepModeFactor)
        {
            this.hoursAwake = hoursAwake;
            this.forceFulness = forceFulness;
            this.isDustMaskEnabled = isDustMaskEnabled;
            this.sleepModeFactor = sleepModeFactor;
        }
    }
}
