/*
 * Save record like ItemParentSaverES2, except that each element also carries a stack count; the
 * element handler writes stack before id and toDelete.
 */
using System;

namespace Evlemex.OccupyMars.SaveSystem {
    [Serializable]
    public class ItemParentSaverES2_V19 {
        public ItemParentSaverES2Element_V19[] elements;
    }

    [Serializable]
    public class ItemParentSaverES2Element_V19 {
        [UnityEngine.Tooltip("dragged_item ID.")]
        public int id;

        [UnityEngine.Tooltip("If object do not exist anymore in the scene, it should be destroyed.")]
        public bool toDelete;

        [UnityEngine.Tooltip("item stack.")]
        public int stack;
    }
}
