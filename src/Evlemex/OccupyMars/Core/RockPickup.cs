/*
 * Item pickup that shows one of several rock model variants and keeps the chosen index in the
 * item's ModelType int property. GenerateModel picks and records a random variant, while Awake,
 * after the base pickup setup, turns on the model whose index the property holds.
 */
namespace Evlemex.OccupyMars.Core {
    using System.Collections.Generic;
    using UltimateSurvival;
    using UnityEngine;

    public class RockPickup : ItemPickup {
        [SerializeField]
        private List<ModelData> modelsData;
        public List<ModelData> ModelsData { get { return modelsData; } }

        public override void Awake() {
            base.Awake();

            var modelData = ItemToAdd.GetPropertyValue("ModelType").Int;

            // The stored index must lie within the model list; only that model is switched on
            // here.
            modelsData[modelData.Current].Model.SetActive(true);
        }

        /// <summary>
        /// Integer Random.Range excludes the maximum, so with three models the index is 0, 1 or 2.
        /// All models are switched off first, and the index is stored back into the item through
        /// SetValue so a later Awake shows the same rock.
        /// </summary>
        public void GenerateModel() {
            var modelIndex = Random.Range(0, modelsData.Count);

            DisableAllModels();
            modelsData[modelIndex].Model.SetActive(true);

            var valueInt = ItemToAdd.GetPropertyValue("ModelType").Int;
            valueInt.Current = modelIndex;

            ItemToAdd.GetPropertyValue("ModelType").SetValue(ItemProperty.Type.Int, valueInt); 
        }

        private void DisableAllModels() {
            foreach (var modelData in modelsData) {
                modelData.Model.SetActive(false);
            }
        }

        [System.Serializable]
        public class ModelData {
            public GameObject Model;
        }
    }
}
