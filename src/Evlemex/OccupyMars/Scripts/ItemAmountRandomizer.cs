/*
 * When the scene starts, replaces the pickup's stack size with a random amount if it still equals
 * the pickup's default amount, so amounts that were set elsewhere are kept.
 */
using System;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.Scripts
{
    public class ItemAmountRandomizer: MonoBehaviour
    {
        [Range(1, 999)]
        [SerializeField]
        private int minAmount;
        
        [Range(1, 999)]
        [SerializeField]
        private int maxAmount;

        [SerializeField]
        private ItemPickup itemPickup;

        public void Start()
        {
              if (itemPickup.ItemToAdd.CurrentInStack == itemPickup.m_DefaultAmount)
              {
                  // The int version of Random.Range leaves out the max, so 1 and 5 give 1 to 4,
                  // and equal min and max return min.
                  itemPickup.ItemToAdd.CurrentInStack = UnityEngine.Random.Range(minAmount, maxAmount);
              }
        }
    }
}
