/*
 * Circuit-board box variant of ItemPickup. It carries Inspector-set model entries, each naming a
 * database item with a mesh, materials, and position, rotation and scale vectors, plus a list of
 * board slot objects.
 */
using Mirror;
using System;
using System.Collections.Generic;
using TMPro;
using _3_OccupyMars_NetworkedBase.Scripts.Network;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

namespace Evlemex.OccupyMars.PickableVariant
{
    public class ItemPickupCircuitBoardBox : ItemPickup
    {
        #region Class properties

        [SerializeField]
        private List<ModelData> modelsData;

        #endregion

        public List<ModelData> ModelsData => modelsData;

        #region Inherit Behavior

        /// <summary>
        /// Only forwards to the base Start.
        /// </summary>
        protected override void Start()
        {
            base.Start();
        }

        #endregion

        #region Getters

        /// <summary>
        /// Linear search that returns the first entry whose DatabaseName matches by ordinal,
        /// case-sensitive comparison, or null when none does.
        /// </summary>
        private ModelData GetModelData(string databaseName)
        {
            foreach (ModelData item in modelsData)
            {
                if (item.DatabaseName.Equals(databaseName))
                {
                    return item;
                }
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Read-only properties expose each serialized field.
        /// </summary>
        [Serializable]
        public class ModelData 
        {
            [SerializeField]
            private string databaseName;

            public string DatabaseName => databaseName;

            [SerializeField]
            private Mesh mesh;

            public Mesh Mesh => mesh;

            [SerializeField]
            private List<Material> materials;

            public List<Material> Materials => materials;

            [SerializeField]
            private Vector3 position;

            public Vector3 Position => position;

            [SerializeField]
            private Vector3 rotation;

            public Vector3 Rotation => rotation;

            [SerializeField]
            private Vector3 scale;

            public Vector3 Scale => scale;
        }

        /// <summary>
        /// Protected and filled in the Inspector, so subclasses can reach the slot objects.
        /// </summary>
        [SerializeField]
        protected List<GameObject> boardSlots = new List<GameObject>();
    }
}
