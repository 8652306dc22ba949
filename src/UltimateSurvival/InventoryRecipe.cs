using System;
using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>How an item is crafted: the items it takes and how long it takes (seconds).</summary>
    [Serializable]
    public class InventoryRecipe
    {
        [SerializeField] private RequiredItem[] m_RequiredItems = new RequiredItem[0];
        [SerializeField] private float m_Duration = 1f;

        public RequiredItem[] RequiredItems { get => m_RequiredItems; set => m_RequiredItems = value ?? new RequiredItem[0]; }
        public float Duration { get => m_Duration; set => m_Duration = value; }
    }
}
