/*
 * Asset holding miner spot variations in named groups, plus a color for each rock resource type. A
 * group is found by its exact name. An element is identified by its index in its group's
 * Variations list, so reordering that list changes which element an index refers to.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Evlemex.OccupyMars.MinerSpotSytem
{
    [CreateAssetMenu(fileName = "MinerSpotDatabase", menuName = "OccupyMars/MinerSpotSystem/MinerSpotDatabase", order = 1)]
    public class MinerSpotDatabase : SerializedScriptableObject
    {
        [SerializeField] private List<ElementsGroup> variationsGroups = new List<ElementsGroup>();
        /// <summary>
        /// Odin's SerializedScriptableObject lets this dictionary be serialized with the asset.
        /// </summary>
        [SerializeField] private Dictionary<RockResources, Color> colors = new Dictionary<RockResources, Color>();
        
        public List<ElementsGroup> VariationsGroups => variationsGroups;

        public Dictionary<RockResources,Color> Colors => colors;
        
        [System.Serializable]
        public class Element
        {
            [SerializeField] private RockResources resourceType;
            [SerializeField] private float range;
            [SerializeField] private float resourcesCount;
            [SerializeField] private bool excludedFromRandom;

            public bool ExcludedFromRandom => excludedFromRandom;

            public RockResources ResourceType => resourceType;

            public float Range => range;

            public float ResourcesCount => resourcesCount;
        }

        [System.Serializable]
        public class ElementsGroup
        {
            [SerializeField] private string groupName;
            [SerializeField] private List<Element> variations = new List<Element>();

            public string GroupName => groupName;

            public List<Element> Variations => variations;

            public ElementsGroup(string groupName)
            {
                this.groupName = groupName;
            }
        }

        /// <summary>
        /// Linear scan that returns the first group whose name equals groupName exactly
        /// (case-sensitive), or null when none matches.
        /// </summary>
        public ElementsGroup SearchGroup(string groupName)
        {
            for (int i = 0; i < variationsGroups.Count; i++)
            {
                if (variationsGroups[i].GroupName.Equals(groupName))
                {
                    return variationsGroups[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Expects groupName to name an existing group. Elements are compared by reference, so only
        /// the exact instance stored in the list matches; an equal-valued copy yields -1.
        /// </summary>
        public int GetIDOfElement(string groupName, Element element)
        {
            ElementsGroup group = SearchGroup(groupName);
            for (int i = 0; i < group.Variations.Count; i++)
            {
                if (group.Variations[i] == element)
                {
                    return i;
                }
            }
            
            return -1;
        }
    }
}
