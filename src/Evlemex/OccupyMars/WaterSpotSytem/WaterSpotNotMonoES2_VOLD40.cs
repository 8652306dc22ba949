/*
 * Water spot record without resetDataAfterLoad. Its handler writes the six fields in declaration
 * order, matching the first six values of the WaterSpotNotMonoES2 layout.
 */
using System;
using UnityEngine;

namespace Evlemex.OccupyMars.WaterSpotSytem {
    [Serializable]
    public class WaterSpotNotMonoES2_VOLD40 {
        [Tooltip("Cords to search.")]
        public CordsES2 cords;
        
        [Tooltip("Current Water volume lef in the spot.")]
        public float currenWaterVolume;
        
        [Tooltip("Spot flow speed in Litres per second")]
        public float flow;
        
        [Tooltip("Maximum water volume in the spot in HecroLitres.")]
        public float spotVolume;

        [Tooltip("Water Spot ID in the global WaterSpotSytem")]
        public int ID;

        [Tooltip("Map pin will be local by ID, i need to store it in SpotData")]
        public int mapPinId;
    }
}
