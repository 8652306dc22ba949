/*
 * Save record listing dragged items by id, each with a toDelete flag; its Easy Save handler writes
 * the elements array entry by entry.
 */
using System;
using UnityEngine;

namespace Evlemex.OccupyMars.SaveSystem {
    [Serializable]
    public class ItemParentSaverES2 {
        public ItemParentSaverES2Element[] elements;
    }

    [Serializable]
    public class ItemParentSaverES2Element {
        [Tooltip("dragged_item ID.")]
        public int id;

        [Tooltip("If object do not exist anymore in the scene, it should be destroyed.")]
        public bool toDelete;
    }
}
