/*
 * Technology cost paid in a named inventory item, counted across the main inventory and the hotbar
 * together and requiring a table. Spending takes from the main inventory first and the hotbar
 * covers the rest.
 */
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.TechTree
{
    [CreateAssetMenu(fileName = "ResourcesCost", menuName = "TechTree/TechnologyCost/ResourcesCost", order = 2)]
    public class ResourcesCost : TechnologyCost
    {
        [SerializeField] private string resourceReqName;
        [SerializeField] private int resourceReqCount;

        public void Init(string resourceName, int resourceCount)
        {
            resourceReqName = resourceName;
            resourceReqCount = resourceCount;
            name = GetString();
        }

        public override bool IsAffordable(TechTreeTechnology technology = null)
        {
            // Both containers are summed, so 6 in the main inventory and 4 on the hotbar satisfy a
            // requirement of 10.
            return InventoryController.Instance.mainInventory.GetItemCount(resourceReqName) + InventoryController.Instance.hotbar.m_HotbarContainer.GetItemCount(resourceReqName) >= resourceReqCount;
        }

        public override void SpendForCost(TechTreeTechnology technology = null)
        {
            // The out value is taken as the number removed from the main inventory.
            InventoryController.Instance.mainInventory.RemoveItems(resourceReqName, resourceReqCount, out int count);
            // If the main inventory gave too few, the shortfall comes from the hotbar: needing 10
            // with 6 removed here, 4 are removed there.
            if(count != resourceReqCount)
            {
                InventoryController.Instance.hotbar.m_HotbarContainer.RemoveItems(resourceReqName, resourceReqCount - count);
            }
        }

        public override string GetString()
        {
            return string.Format("Resource Name {0} Value {1}",resourceReqName, resourceReqCount);
        }

        public override bool IsTableRequired()
        {
            return true;
        }
    }
}
