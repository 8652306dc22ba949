using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.DragBuilder
{
    public class DragBuilderES2 : ItemPickupES2
    {
        //Logic
        public bool[] addedParts;
        public bool[] socketNotSnap;
    }

    /// <summary>
    /// Per-socket save record. OnLoad reads both arrays by socket index, so their length must equal
    /// the builder's socket count.
    /// </summary>
    public class DragBuilderES2_V20 : ItemPickupES2_V28
    {
        //Logic
        public bool[] addedParts;
        public bool[] socketNotSnap;

        public DragBuilderES2_V20() : base()
        {

        }

        public DragBuilderES2_V20(DragBuilder DB) : base(DB)
        {
            addedParts = new bool[DB.GetSockets().Length];
            socketNotSnap = new bool[DB.GetSockets().Length];


            for (int i = 0; i < DB.GetSockets().Length; i++)
            {
                addedParts[i] = DB.GetSockets()[i].AddedPart;
                socketNotSnap[i] = DB.GetSockets()[i].Socket.notSnap;
            }
        }

        /// <summary>
        /// Upgrades an old record. Arrays are reference types, so the arrays are shared rather than
        /// copied. questItem is set to false.
        /// </summary>
        public DragBuilderES2_V20(DragBuilderES2 oldData)
        {
            addedParts = oldData.addedParts;
            socketNotSnap = oldData.socketNotSnap;
            questItem = false;
            itemID = oldData.itemID;
            stackValue = oldData.stackValue;
            position = oldData.position;
            euler = oldData.euler;
            connectedBuildingId = oldData.connectedBuildingId;
        }
    }
}
