/*
 * Save record for one water spot, a plain class that its Easy Save handler creates with new. The
 * handler stores the seven fields in declaration order. resetDataAfterLoad is the last of them and
 * is what separates this shape from WaterSpotNotMonoES2_VOLD40.
 */
using System;
using Pyramid.WaterSpotSystem;
using UnityEngine;

namespace Evlemex.OccupyMars.WaterSpotSytem {
    /// <summary>
    /// Not mono replacement for Water spot data
    /// </summary>
    [Serializable]
    public class WaterSpotNotMonoES2 {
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

        [Tooltip("If do not reload after save, data will be resetted on loading game.")]
        public bool resetDataAfterLoad;
    }
}
