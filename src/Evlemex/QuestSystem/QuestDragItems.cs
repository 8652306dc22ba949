/*
 * Ends a campaign mission once an item container holds every building stage's required components.
 * Start picks either the player's main inventory or the container on this object, keeps its holder
 * list and subscribes CheckItems to each holder's Updated event. OnDestroy unsubscribes the same
 * holders. Each update re-checks all stages and calls QuestEnd with the mission's name only when
 * every stage passes.
 */
using System.Collections.Generic;
using UnityEngine;
using UltimateSurvival;
using Evlemex.OccupyMars.QuestSystem;
using UltimateSurvival.GUISystem;

namespace Evlemex.QuestSystem
{
    public class QuestDragItems : MonoBehaviour
    {
        [SerializeField]
        private Mission mission;
        [SerializeField]
        private bool checkPlayerInventory;
        [SerializeField]
        private List<BuldingStages> _BuldingStages = new List<BuldingStages>();

        private ItemContainer itemContainer;
        private List<ItemHolder> currentItems;

        void Start()
        {
            // Outside campaign mode nothing is set up; with no DataManager instance, setup goes
            // ahead.
            if (DataManager.Instance)
            {
                if (DataManager.Instance.GetMode() != GameMode.Campaign)
                    return;
            }

            if (checkPlayerInventory)
            {
                itemContainer = UltimateSurvival.MonoSingleton<UltimateSurvival.InventoryController>.Instance.mainInventory;
            }
            else
            {
                itemContainer = GetComponent<ItemContainer>();
            }

            currentItems = itemContainer.GetItemHolderList();

            foreach (ItemHolder item in currentItems) {
                item.Updated.AddListener(CheckItems);
            }
        }

        /// <summary>
        /// The holder argument is not read; every update re-checks the whole container.
        /// </summary>
        [ContextMenu("Check")]
        public void CheckItems(ItemHolder holder)
        {
            // An empty stage list, or stages with no requirements, pass straight through to
            // QuestEnd.
            for (int i = 0; i < _BuldingStages.Count; i++)
            {
                if (!CheckStage(_BuldingStages[i]))
                    return;
            }

            UltimateSurvival.MonoSingleton<QuestController>.Instance.QuestEnd(mission.name);
        }

        bool CheckStage(BuldingStages stage)
        {
            for (int i = 0; i < stage.m_RequiredComponents.Count; i++)
            {
                // Items match by name only and are summed over all holders. Needing 5 passes with
                // stacks of 3 and 2 but fails with 3 alone, and an item missing from every holder
                // fails the stage at once.
                if(currentItems.Exists(s => s.CurrentItem != null && s.CurrentItem.Name == stage.m_RequiredComponents[i].m_Components.Name))
                {
                    var holdersWithItem = currentItems.FindAll(s => s.CurrentItem != null && s.CurrentItem.Name == stage.m_RequiredComponents[i].m_Components.Name);

                    int counter = 0;

                    for (int j = 0; j < holdersWithItem.Count; j++)
                    {
                        counter += holdersWithItem[j].CurrentItem.CurrentInStack;
                    }

                    if (stage.m_RequiredComponents[i].m_ComonentsAmmount > counter)
                        return false;

                }
                else
                    return false;
            }

            return true;
        }

        void OnDestroy()
        {
            // Repeats Start's mode check so holders are unsubscribed only where Start subscribed
            // them.
            if (DataManager.Instance)
            {
                if (DataManager.Instance.GetMode() != GameMode.Campaign)
                    return;
            }

            foreach (ItemHolder item in currentItems)
            {
                item.Updated.RemoveListener(CheckItems);
            }
        }

    }

    
}
