/*
 * Save record for a well, stored by its handler as the two arrays followed by waterSpotId,
 * efficiency and buildedOnWaterSpot.
 */
using System;
using UnityEngine;

namespace Evlemex.OccupyMars.WaterSpotSytem {
    [Serializable]
    public class WellES2 {
        [SerializeField] public bool[] createdItem;
        [SerializeField] public string[] createdItemName;
        [SerializeField] public int waterSpotId;
        [SerializeField] public float efficiency;
        public bool buildedOnWaterSpot;
    }
}
