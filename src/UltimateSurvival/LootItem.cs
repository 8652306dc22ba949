using System;
using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>What a mineable object can give: the item, how many (between the min and max) and the chance (0-1) to give it at all.</summary>
    [Serializable]
    public class LootItem
    {
        public string ItemName;
        public int m_MinAmount = 1;
        public int m_MaxAmount = 1;
        [Range(0f, 1f)]
        public float SpawnChance = 1f;

        /// <summary>Rolls the chance and the amount; 0 when nothing is given.</summary>
        public int RollAmount()
        {
            if (UnityEngine.Random.value > SpawnChance)
                return 0;
            return UnityEngine.Random.Range(Mathf.Min(m_MinAmount, m_MaxAmount), Mathf.Max(m_MinAmount, m_MaxAmount) + 1);
        }
    }
}
