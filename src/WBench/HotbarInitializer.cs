/*
 * At start, reads the player's hotbar item holders from the inventory controller singleton and
 * hands them to a workbench item container, so the bench shows the player's hotbar.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;

namespace WBench
{
    public class HotbarInitializer : MonoBehaviour {
        public ItemContainer hotbarContainer;

        private List<ItemHolder> hotbarPlayer;

        private void Start()
        {
            Setup();
        }

        public void Setup()
        {
            hotbarPlayer = MonoSingleton<InventoryController>.Instance.hotbar.m_HotbarContainer.GetItemHolderList();
            hotbarContainer.Setup(hotbarPlayer);
        }
    }
}
