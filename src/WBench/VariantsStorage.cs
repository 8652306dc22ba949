/*
 * Asset holding the list of VariantContainer assets for repairable parts, creatable from the
 * editor's asset menu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WBench
{
    [CreateAssetMenu]
    public class VariantsStorage : ScriptableObject
    {
        [SerializeField] private List<VariantContainer> repairablePartsVariants;

        public List<VariantContainer> RepairablePartsVariants { get => repairablePartsVariants; }

    }
}
