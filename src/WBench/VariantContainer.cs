/*
 * Asset that groups the board variants available for one item type; CreateAssetMenu lets it be
 * created from the editor's asset menu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WBench
{
    [CreateAssetMenu]
    public class VariantContainer : ScriptableObject
    {
        [SerializeField] private WorkbenchEnums.ItemType typeOfItem;
        [SerializeField] private List<BaseVariant> availableVariants;

        public WorkbenchEnums.ItemType TypeOfItem { get => typeOfItem; }

        public List<BaseVariant> AvailableVariants => availableVariants;
    }
}
