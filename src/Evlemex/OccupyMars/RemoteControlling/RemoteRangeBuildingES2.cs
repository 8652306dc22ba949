using System;
using UnityEngine;

namespace Evlemex.OccupyMars.RemoteControlling {
    /// <summary>
    /// Saved as one int array, and loading assigns a new array in place of the old one.
    /// </summary>
    [Serializable]
    public class RemoteRangeBuildingES2 {
        public int[] neighborsID;
    }
}
