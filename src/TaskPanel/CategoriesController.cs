/*
 * Builds one button per category from a CategoriesHolder chosen by index, and wires vertical
 * gamepad navigation through them in a loop. If the holder type is FULLCATEGORY, a click hands the
 * category's resolved items straight to the current robot. For any other type, a click opens
 * CategoryItemsController filled with that category. As an IUICancelElement the panel sits at
 * level 1 of MasterChangePanel's selectable queue. Cancelling it removes that level and returns
 * focus to the master panel's first selected object.
 */
using Evlemex.OccupyMars.UI.ChangePanel;
using System.Collections.Generic;
using TMPro;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TaskPanel
{
    public class CategoriesController : MonoBehaviour, IUICancelElement
    {
        [SerializeField]
        private RobotTaskPanel robotTasksPanel = null;
        /// <summary>
        /// Checked only after a button is added, so a holder with at least one category always
        /// yields one button even when this is 0; e.g. max 0 gives one button, max 3 with five
        /// categories gives three.
        /// </summary>
        [SerializeField]
        private int maxCategoriesFields;
        /// <summary>
        /// Template cloned for each category, keeping its own position and parented under
        /// categoryButtons; the clone is explicitly activated, so the template itself may stay
        /// inactive.
        /// </summary>
        [SerializeField]
        private GameObject defaultCategoryObject = null;
        [SerializeField]
        private GameObject categoryButtons = null;
        [SerializeField]
        private CategoryItemsController itemSelection = null;

        [SerializeField]
        private List<CategoriesHolder> categoriesHolders = default;

        private CategoriesHolder currentHolder = null;
        private List<GameObject> generatedCategories = new List<GameObject>();

        /// <summary>
        /// Clearing first is needed because InitCategories only builds when the list is empty.
        /// holderIndex must be a valid index into categoriesHolders, otherwise the List indexer
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public void SetCategories(int stateIndex, int holderIndex)
        {
            DeinitCategories();
            currentHolder = categoriesHolders[holderIndex];
            InitCategories(stateIndex);
        }

        private void InitCategories(int stateIndex)
        {
            // Does nothing if old buttons were left in place or no holder is set.
            if (generatedCategories.Count == 0 && currentHolder != null)
            {
                foreach (CategoryItems category in currentHolder.Categories)
                {
                    GameObject itemCategoryObject = Instantiate(defaultCategoryObject, defaultCategoryObject.transform.position, new Quaternion(0, 0, 0, 1), categoryButtons.transform);
                    itemCategoryObject.name = category.DisplayCategoryName;
                    itemCategoryObject.SetActive(true);
                    itemCategoryObject.GetComponentInChildren<TextMeshProUGUI>().text = category.DisplayCategoryName;
                    Button categoryBtn = itemCategoryObject.GetComponent<Button>();
                    if(currentHolder.Type == CategoriesHolder.HolderType.FULLCATEGORY)
                    {
                        // Items are resolved from the database once, while building, and captured
                        // in the closure together with stateIndex.
                        List<ItemData> items = category.GetItemsFromCategory();
                        categoryBtn.onClick.AddListener(() =>
                        {
                            robotTasksPanel.currentRobot.OnCategoryButtonClick(stateIndex, items);
                        });
                    }
                    else
                    {
                        // Three listeners run in registration order: show the items panel, fill it
                        // for this category, then register it and focus its first button.
                        // MainButtonClick must come after SetItems, because it selects
                        // generatedItems[0]. Each lambda gets its own category, since foreach
                        // declares a fresh variable per iteration.
                        categoryBtn.onClick.AddListener(() =>
                        {
                            itemSelection.gameObject.SetActive(true);
                        });
                        categoryBtn.onClick.AddListener(() =>
                        {
                            // currentHolder.Type is read from the field at click time, not copied
                            // when the button is built.
                            itemSelection.SetItems(category, stateIndex, currentHolder.Type);
                        });
                        categoryBtn.onClick.AddListener(() =>
                        {
                            itemSelection.MainButtonClick();
                        });
                    }
                    itemCategoryObject.transform.localEulerAngles = new Vector3(0, 0, 0);
                    generatedCategories.Add(itemCategoryObject);
                    if (generatedCategories.Count >= maxCategoriesFields)
                        break;
                }
                SetCategoriesNav();
            }
        }
        private void SetCategoriesNav()
        {
            // With zero or one button, navigation is left as the template set it.
            if (generatedCategories.Count < 2)
                return;
            for(int i=0; i<generatedCategories.Count; ++i)
            {
                // Navigation wraps: with three buttons, 0 goes up to 2 and down to 1, 1 goes up to
                // 0 and down to 2, and 2 goes up to 1 and down to 0. With exactly two, both
                // directions of each button point at the other.
                if (i == 0)
                {
                    generatedCategories[i].GetComponent<Button>().SetNavigationUp(generatedCategories[generatedCategories.Count-1].GetComponent<Button>());
                    generatedCategories[i].GetComponent<Button>().SetNavigationDown(generatedCategories[1].GetComponent<Button>());
                }
                else if (i == generatedCategories.Count - 1)
                {
                    generatedCategories[i].GetComponent<Button>().SetNavigationUp(generatedCategories[i - 1].GetComponent<Button>());
                    generatedCategories[i].GetComponent<Button>().SetNavigationDown(generatedCategories[0].GetComponent<Button>());
                }
                else
                {
                    generatedCategories[i].GetComponent<Button>().SetNavigationUp(generatedCategories[i - 1].GetComponent<Button>());
                    generatedCategories[i].GetComponent<Button>().SetNavigationDown(generatedCategories[i + 1].GetComponent<Button>());
                }
            }
        }
        private void DeinitCategories()
        {
            foreach (GameObject item in generatedCategories)
            {
                // Destroy takes effect at the end of the frame, but the list is cleared at once,
                // so new buttons can be built in the same frame.
                Destroy(item);
            }
            generatedCategories.Clear();
        }
        public void TurnOffCategoriesPanel()
        {
            // Undoes MainButtonClick: level 1 leaves the queue and focus returns to the master
            // panel's first selected object before the panel deactivates.
            GameControllerSecond.MasterChangePanel.RemoveFromSelectableQueue(1);
            EventSystem.current.SetSelectedGameObject(GameControllerSecond.MasterChangePanel.firstSelected);
            robotTasksPanel.changeRobotImageAlphaToTransparent(false);
            gameObject.SetActive(false);
        }

        public void MainButtonClick()
        {
            GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this, 1);
            EventSystem.current.SetSelectedGameObject(GetFirstSelected());
        }

        /// <summary>
        /// TurnOffCategoriesPanel already removes this panel's queue entry, and removeElement is
        /// left false.
        /// </summary>
        public bool OnCancel(out bool removeElement)
        {
            removeElement = false;
            TurnOffCategoriesPanel();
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
        /// Throws ArgumentOutOfRangeException when no buttons were generated, e.g. for a holder
        /// with no categories.
        /// </summary>
        public GameObject GetFirstSelected()
        {
            return generatedCategories[0];
        }
    }
}
