/*
 * Saves the links of a RemoteRangeBuilding as the ID of each neighbor, in list order, so the
 * record holds plain ints.
 */
using System;
using UnityEngine;

namespace Evlemex.OccupyMars.RemoteControlling {
    [Serializable]
    public class RemoteRangeBuildingES2 {
        public int[] neighborsID;

        public RemoteRangeBuildingES2()
        {

        }

        public RemoteRangeBuildingES2(RemoteRangeBuilding remoteRangeBuilding)
        {
        	// The array is sized from Neighbors.Count, so a building with no neighbors gives an
        	// empty array.
        	neighborsID = new int[remoteRangeBuilding.Neighbors.Count];
        	for (int i = 0; i < remoteRangeBuilding.Neighbors.Count; i++)
        	{
        		neighborsID[i] = remoteRangeBuilding.Neighbors[i].ID;
        	}
        }
    }
}
