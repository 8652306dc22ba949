/*
 * Flat save record holding finished, ContainerID, cords, resetDataAfterLoad and ID; its Easy Save
 * handler stores finished first and ID last.
 */
using System;
using UnityEngine;

namespace Evlemex.OccupyMars.QuestEventSystem.SupplyDrop {
    [Serializable]
    public class SupplyDropObjectNotMonoES2_V42 {
        public bool finished;

        public int ContainerID;
        public CordsES2 cords;

        [Tooltip("If do not reload after save, data will be resetted on loading game.")]
        public bool resetDataAfterLoad;

        public int ID;
    }
}
