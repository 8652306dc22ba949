/*
 * Tutorial step in which the player moves the components needed for one printable item into a
 * semi-trailer container. Init resets the printer panel's recipe search, caches the two container
 * views of the inventory dropdown panel and reads the build stages of the recipe slot whose result
 * name matches itemName. Each update, once the inventory tab button exists and no container print
 * is queued, it highlights that tab, shows the tip once and forces both dropdown selections. The
 * step ends when either container holds enough of every printable component.
 */
using TMPro;
using UnityEngine;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using Evlemex.OccupyMars.UI.Notification;
using Evlemex.OccupyMars.UI.ChangePanel;

[CreateAssetMenuAttribute(fileName = "MoveInventoryItemsStep", menuName = "NewTutorials/Shredder/MoveInventoryItemsStep", order = 9)]
public class MoveInventoryItemsStep : TutorialBaseStep {
    [SerializeField]
    private string itemName;
    [SerializeField]
    private string tipName;
    private BuldingStages itemStages;
    private BigShredder shredder;
    private ShredderPrinterPanelInventoryDropDown inventory;
    private ItemContainer leftContainerItems;
    private ItemContainer rightContainerItems;
    private GameObject item;
    private bool isContainerSet;
    private bool isTabHighlighted;

    public override void Init(GameObject tutorialObject, NewTutorialController listener) {
        shredder = Object.FindObjectOfType<BigShredder>();
        // The recipe search is reset to an empty string and navigation is rebuilt before the slots
        // are read below.
        shredder.shredderPrinterPanel.craftingList.searchRecipes("");
        shredder.shredderPrinterPanel.craftingList.CreateNavigationSearch();
        tutorialObject = shredder.shredderPrinterPanel.gameObject;
        inventory = FindObjectOfType<ShredderPrinterPanelInventoryDropDown>();            
        leftContainerItems = inventory.selectedSTailerContainer;
        rightContainerItems = inventory.selectedSTailerContainerSecond;
        item = FindItemInPrinting(shredder.GetComponent<TutorialPrinterRecipes>().shredderPanel.craftingList.GetComponentsInChildren<RecipeSlot>());
        itemStages = item.GetComponent<RecipeSlot>().matUse;
        isContainerSet = false;
        isTabHighlighted = false;

        base.Init(tutorialObject, listener);
        UpdateQuestDisplayerText();
    }

    private GameObject FindItemInPrinting(RecipeSlot[] recipes) {

        foreach (RecipeSlot item in recipes) {
            if (item.Result.Name == itemName) {
                return item.gameObject;
            }
        }
        return null;
    }

    private GameObject FindInventoryTab() {
        foreach (ChangePanel panel in shredder.GetComponentsInChildren<ChangePanel>(true)) {
            // Looks for a ButtonKeepSelectedStatus among the children of each ChangePanel's parent
            // and returns the first child of the first one found; returns null when none is found.
            ButtonKeepSelectedStatus button = panel.transform.parent.GetComponentInChildren<ButtonKeepSelectedStatus>(true);
            if (button) {
                return button.transform.GetChild(0).gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns true when the container is null, or when every required component not in the panel's
    /// unprintable list is present in at least the required amount. For example, a requirement of 4
    /// with 3 in the container gives false, and unprintable components are skipped whatever their
    /// count.
    /// </summary>
    private bool IsItemsMoved(ItemContainer itemContainer) {
        if (itemContainer) {
            foreach (BuildingRequiredComponents component in itemStages.m_RequiredComponents) {
                if (!shredder.shredderPrinterPanel.UnprintableItemsIds.Contains(component.m_Components.Id)) {
                    if (!itemContainer.GetItem(component.m_Components.Name) || itemContainer.GetItemCount(component.m_Components.Name) < component.m_ComonentsAmmount) {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Returns true when there is no crafting queue or no queued element produces SemiTContainer,
    /// so the tab guidance in UpdateStep waits while such a print is queued.
    /// </summary>
    private bool IsContainerPrinted() {
        CraftingQueueShredderPrinter queue = shredder.GetComponentInChildren<CraftingQueueShredderPrinter>();
        if (queue == null) {
            return true;
        }
        foreach (QueueElementShredderPrinter queueElement in queue.GetComponentsInChildren<QueueElementShredderPrinter>()) {
            if (queueElement.m_CraftData.Result.Name == "SemiTContainer") {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Direction 0 picks the first dropdown that has a selectable to its right, and direction 1 the
    /// first with one to its left; returns null when the panel or a match is missing.
    /// </summary>
    private TMP_Dropdown FindDropDown(int direction) {
        ShredderPrinterPanelInventoryDropDown panel = shredder.GetComponentInChildren<ShredderPrinterPanelInventoryDropDown>();
        if (panel == null) {
            return null;
        }
        foreach (TMP_Dropdown dropDown in panel.GetComponentsInChildren<TMP_Dropdown>()) {
            if (direction == 0 && dropDown.FindSelectableOnRight()) {
                return dropDown;
            } else if (direction == 1 && dropDown.FindSelectableOnLeft()) {
                return dropDown;
            }
        }
        return null;
    }

    public override void UpdateStep() {
        base.UpdateStep();
        GameObject button = FindInventoryTab();
        if (button && IsContainerPrinted()) {
            // Both flags make the highlight and the tip happen only once per Init, while the
            // dropdown values are forced again on every qualifying frame.
            if (!isTabHighlighted) {
                MonoSingleton<TutorialHelper>.Instance.HighlightButton(button, false);
                isTabHighlighted = true;
            }
            if (!isContainerSet) {
                isContainerSet = true;
                MonoSingleton<NotificationController>.Instance.ShowTip(tipName);
            }

            TMP_Dropdown leftDropDown = FindDropDown(0);            
            if (leftDropDown && leftDropDown.value != 2) {
                leftDropDown.value = 2;
            }
            TMP_Dropdown rightDropDown = FindDropDown(1);            
            if (rightDropDown && rightDropDown.value != 1) {
                rightDropDown.value = 1;
            }
        }        
        if (CheckFinishCondition()) {
            OnStepFinished();
        }   
    }

    public override bool CheckFinishCondition() {
        // Because IsItemsMoved treats a null container as done, the step ends as soon as either
        // container reference is null.
        if (IsItemsMoved(leftContainerItems) || IsItemsMoved(rightContainerItems)) {
            return true;
        } else {
            return false;
        }
    }

    public override void OnStepFinished() {
        // Resets the inventory tab that was highlighted during the step back to its default look.
        MonoSingleton<TutorialHelper>.Instance.SetDefaultButton(FindInventoryTab());
        base.OnStepFinished();
    }
}
