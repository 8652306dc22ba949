using System;
using Evlemex.OccupyMars.TechTree;

namespace Evlemex.OccupyMars.TechTree {
    /// <summary>
    /// Have to be serialized  an manualy synch with DevPoint
    /// </summary>
    [Serializable]
    public class DevPointES2 {
        public TechTreeEnums.Category tech;
        /// <summary>
        /// These defaults only hold for a newly built object, because loading overwrites level and
        /// availablePoints.
        /// </summary>
        public int level = 0;
        public int availablePoints = 5;//Each time player get a level get this
        public float exp;
        public bool isMaxProgress;
    }
}
