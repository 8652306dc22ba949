using System;
using UnityEngine;

namespace Evlemex.OccupyMars.QuestEventSystem.SupplyDrop {
    /// <summary>
    /// Stored with ID first, while the _V42 layout stores ID last, so neither serializer can read
    /// the other's records.
    /// </summary>
    [Serializable]
    public class SupplyDropObjectNotMonoES2 {
        public int ID;

        public int ContainerID;

        public CordsES2 cords;

        [Tooltip("If do not reload after save, data will be resetted on loading game.")]
        public bool resetDataAfterLoad;
    }
}
