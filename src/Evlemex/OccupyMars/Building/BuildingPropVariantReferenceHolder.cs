/*
 * Holds inspector-filled lists of model variants and material variants for a building prop,
 * exposed through the two list properties.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evlemex.OccupyMars.Building
{
    public class BuildingPropVariantReferenceHolder : MonoBehaviour
    {
        [System.Serializable]
        public class ModelVariant
        {
            [SerializeField] List<GameObject> gameobjects = new();
        }

        [System.Serializable]
        public class MaterialVariant
        {
            [System.Serializable]
            public class MaterialVariantElement
            {
                /// <summary>
                /// Each element pairs a target object with a material index and a material; the
                /// fields are private and only serialized.
                /// </summary>
                [SerializeField] GameObject objectTochangeMaterial;
                [SerializeField] int materialId;
                [SerializeField] Material material;
            }
            [SerializeField] List<MaterialVariantElement> elemetns = new();
        }

        [SerializeField] List<ModelVariant> modelVariant = new();
        [SerializeField] List<MaterialVariant> materialVariant = new();

        public List<ModelVariant> ModelVariant1 => modelVariant;

        public List<MaterialVariant> MaterialVariant1 => materialVariant;
    }
}
