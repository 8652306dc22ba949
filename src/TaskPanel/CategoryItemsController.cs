/*
 * Shows the items of one category as buttons laid out in two columns, each filled in by the
 * current robot's InitItem. Gamepad navigation is built in that grid: even indices form the left
 * column and odd indices the right, with up and down stepping two indices. backBtn closes the
 * column at the top and bottom. As an IUICancelElement the panel sits at level 2 of
 * MasterChangePanel's queue. Cancelling it returns focus to the first category button.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TaskPanel
{
    public class CategoryItemsController : MonoBehaviour, IUICancelElement
    {
        [SerializeField]
        private RobotTaskPanel robotTasksPanel = default;
        /// <summary>
        /// Checked after each add, so a non-empty category always yields at least one button; with
        /// the default 10, a category of 14 items shows 10.
        /// </summary>
        [SerializeField]
        private int maxItemFields = 10;
        [SerializeField]
        private GameObject itemsButtons = default;
        [SerializeField]
        private GameObject defaultItemObject = default;
        [SerializeField]
        private ItemAmountUIReferences amountUIReferences = default;

        private CategoryItems currentItems = null;

        private List<GameObject> generatedItems = new List<GameObject>();
        /// <summary>
        /// Target above the top row and below the bottom row, and itself wraps to the last and
        /// first items.
        /// </summary>
        public Button backBtn;

        public ItemAmountUIReferences AmountUIReferences 
        {
            get
            {
                return amountUIReferences;
            }
        }

        /// <summary>
        /// The list is cleared before init, because InitItems only builds when the list is empty.
        /// </summary>
        public void SetItems(CategoryItems items, int stateIndex, CategoriesHolder.HolderType holderType)
        {
            DeinitItems();
            currentItems = items;
            InitItems(stateIndex,holderType);
        }
        private void InitItems(int stateIndex, CategoriesHolder.HolderType holderType)
        {
            if (generatedItems.Count == 0 && currentItems != null)
            {
                // The list is rebuilt from the database on each condition check and each element
                // read; both come from the same IDs, so the indices line up.
                for(int i=0; i < currentItems.GetItemsFromCategory().Count; ++i)
                {
                    ItemData item = currentItems.GetItemsFromCategory()[i];
                    GameObject itemPanelObject = Instantiate(defaultItemObject, defaultItemObject.transform.position, new Quaternion(0, 0, 0, 1), itemsButtons.transform);
                    // The robot fills in the cloned entry, given the state index, the category and
                    // the holder type.
                    robotTasksPanel.currentRobot.InitItem(itemPanelObject, item, stateIndex, currentItems, holderType);
                    generatedItems.Add(itemPanelObject);
                    if (generatedItems.Count >= maxItemFields)
                        break;
                }
                SetItemssNav();
            }
        }
        private void SetItemssNav()
        {
            // With no items, no navigation is set, and GetFirstSelected would throw.
            if (generatedItems.Count == 0)
                return;
            // A lone item only gets up and down (both to backBtn); its left and right and
            // backBtn's own navigation are left unchanged.
            if (generatedItems.Count == 1)
            {
                generatedItems[0].GetComponent<Button>().SetNavigationUp(backBtn);
                generatedItems[0].GetComponent<Button>().SetNavigationDown(backBtn);
                return;
            }
            ItemsVerticallNav();
            ItemsHorizontalNav();
            // Back button wraps: up goes to the last item, down to the first, and left and right
            // are cleared.
            backBtn.SetNavigationUp(generatedItems[generatedItems.Count - 1].GetComponent<Button>());
            backBtn.SetNavigationDown(generatedItems[0].GetComponent<Button>());
            backBtn.SetNavigationLeft(null);
            backBtn.SetNavigationRight(null);
        }

        public void ItemsHorizontalNav()
        {
            for (int i = 0; i < generatedItems.Count; ++i)
            {
                // Only reachable through a direct call with one item, since SetItemssNav returns
                // before this for a single item.
                if (i < 2 && generatedItems.Count == 1)//(ojedyncze elementy)
                {
                    generatedItems[i].GetComponent<Button>().SetNavigationLeft(null);
                    generatedItems[i].GetComponent<Button>().SetNavigationRight(null);
                }
                else if (i == generatedItems.Count - 1)//ostatni element
                {
                    // With five items, index 4 (even, last) sits alone in its row and gets no
                    // horizontal links, while index 3 (odd) points both ways to 2.
                    if (i % 2 == 1) //(nieparzysty, czyli prawy)
                    {
                        generatedItems[i].GetComponent<Button>().SetNavigationLeft(generatedItems[i - 1].GetComponent<Button>());
                        generatedItems[i].GetComponent<Button>().SetNavigationRight(generatedItems[i - 1].GetComponent<Button>());
                    }
                    else //(parzysty, czyli lewy)
                    {
                        generatedItems[i].GetComponent<Button>().SetNavigationLeft(null);
                        generatedItems[i].GetComponent<Button>().SetNavigationRight(null);
                    }
                }
                else if (i % 2 == 1) //(nieparzysty, czyli prawy)
                {
                    // Left and right both point to the row partner, so either direction toggles
                    // between the two columns.
                    generatedItems[i].GetComponent<Button>().SetNavigationLeft(generatedItems[i - 1].GetComponent<Button>());
                    generatedItems[i].GetComponent<Button>().SetNavigationRight(generatedItems[i - 1].GetComponent<Button>());
                }
                else //(parzysty, czyli lewy)
                {
                    // An even index that is not last always has a partner at i + 1.
                    generatedItems[i].GetComponent<Button>().SetNavigationLeft(generatedItems[i + 1].GetComponent<Button>());
                    generatedItems[i].GetComponent<Button>().SetNavigationRight(generatedItems[i + 1].GetComponent<Button>());
                }
            }

        }

        public void ItemsVerticallNav()
        {
            for (int i = 0; i < generatedItems.Count; ++i)
            {
                // Top row. With three items, index 0 goes down to 2, but index 1 has no i + 2 (3 <
                // 3 fails), so its down link is left unchanged.
                if (i < 2)//górne elementy
                {
                    generatedItems[i].GetComponent<Button>().SetNavigationUp(backBtn);
                    if(generatedItems.Count <= 2)//ostatnie elementy w tym dwa 
                    {
                        generatedItems[i].GetComponent<Button>().SetNavigationDown(backBtn);
                    }
                    else if(i + 2 < generatedItems.Count && generatedItems[i+2]!= null)
                    {
                        generatedItems[i].GetComponent<Button>().SetNavigationDown(generatedItems[i + 2].GetComponent<Button>());
                    }
                }
                else if (i == generatedItems.Count - 2 || i == generatedItems.Count - 1)//dwa ostatnie elementy
                {
                    generatedItems[i].GetComponent<Button>().SetNavigationUp(generatedItems[i - 2].GetComponent<Button>());
                    generatedItems[i].GetComponent<Button>().SetNavigationDown(backBtn);
                }
                else
                {
                    // Middle rows step by two to stay in the same column.
                    generatedItems[i].GetComponent<Button>().SetNavigationUp(generatedItems[i - 2].GetComponent<Button>());
                    generatedItems[i].GetComponent<Button>().SetNavigationDown(generatedItems[i + 2].GetComponent<Button>());
                }
            }
        }

        private void DeinitItems()
        {
            // Destroy is deferred to the end of the frame, but the list is cleared immediately.
            foreach (GameObject item in generatedItems)
            {
                Destroy(item);
            }
            generatedItems.Clear();
        }
        public void TurnOffCategoriesItemPanel()
        {
            // Removes level 2 and hands focus back to the first category button before the panel
            // deactivates.
            GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(2);
            EventSystem.current.SetSelectedGameObject(robotTasksPanel.CategorySelection.GetFirstSelected());
            gameObject.SetActive(false);
        }

        public void MainButtonClick()
        {
            GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this, 2);
            EventSystem.current.SetSelectedGameObject(GetFirstSelected());
        }

        public bool OnCancel(out bool removeElement)
        {
            removeElement = false;
            TurnOffCategoriesItemPanel();
            return true;
        }

        public void OnCancelForce()
        {
        }

        public bool OnScrollVertical(float value)
        {
            return false;
        }

        public bool OnScrollHorizontal(float value)
        {
            return false;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when no item buttons exist.
        /// </summary>
        public GameObject GetFirstSelected()
        {
            return generatedItems[0];
        }
    }
}
