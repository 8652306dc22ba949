/*
 * Holds freeplay start settings as static integers shared by every caller, with defaults set where
 * they are declared; SetupBaseCampainValues overwrites all nine with one fixed preset.
 */
using UnityEngine;

namespace Freeplay.Data
{
    public class FreeplayStartConditions : MonoBehaviour
    {
        #region parametersFreeplay

        public static int TERRAIN_TYPES = 0;
        public static int WEALTH_RESOURCES = 1;
        public static int INTENSIFICATION_WEATHER = 1;
        public static int STARTING_EQUIPMENT = 3;
        public static int TECHNOLOGICAL_KNOWLEDGE = 0;
        public static int CONSUMPTION_PARAMETERS = 1;
        public static int SEED_NUMBER = -1;
        public static int AVAILABLE_ACHIEVEMENTS = 0;
        public static int DIFFICULTY_LEVEL = 1;

        /// <summary>
        /// Assigns every field, including SEED_NUMBER, which otherwise starts at -1, so any values
        /// set before this call are lost.
        /// </summary>
        public static void SetupBaseCampainValues()
        {
            TERRAIN_TYPES = 6;
            WEALTH_RESOURCES = 1;
            INTENSIFICATION_WEATHER = 1;
            STARTING_EQUIPMENT = 1;
            TECHNOLOGICAL_KNOWLEDGE = 2;
            CONSUMPTION_PARAMETERS = 1;
            SEED_NUMBER = 316;
            AVAILABLE_ACHIEVEMENTS = 1;
            DIFFICULTY_LEVEL = 1;
        }
        #endregion
    }
}
