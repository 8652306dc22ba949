/*
 * Serializable save record of a player's day-cycle state: hours awake, forceFulness, the dust mask
 * flag and sleepModeFactor.
 */
using Mirror;
using UnityEngine;

namespace UltimateSurvival
{
    [System.Serializable]
    public class PlayerDayCycleES2_V13 : SaveObject
    {
        public int hoursAwake;
        public float forceFulness = 0;
        public bool isDustMaskEnabled;
        public float sleepModeFactor = 1;     //More like 'tiredness' hehe.. 

        /// <summary>
        /// The parameterless form keeps the field defaults, forceFulness 0 and sleepModeFactor 1.
        /// </summary>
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
