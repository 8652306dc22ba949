/*
 * Extends the printer inventory dropdown so that the container-type semi-trailers in
 * shredderPrinterPanel.semiTrailersInMagazine can be picked on either side. Option numbers below 3
 * go to the base containers through getContainerById. Numbers from 3 upward go to container
 * trailers in magazine order, counting only non-null Container entries. Each side has its own
 * holder list shown in its own ItemContainer. The OnEnd hooks copy the chosen trailer's items into
 * that list. The OnStart hooks, Disable and manageContainer write the list back into the trailer,
 * so the holders act as a working copy that must be saved before the selection moves on.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.UI.View;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.UI;
using static UltimateSurvival.GUISystem.Slot;

public class ShredderPrinterPanelInventoryDropDown : PrinterPanelInventoryDropDown {
    [SerializeField]
    protected ShredderPrinterPanel shredderPrinterPanel;

    /// <summary>
    /// Working copy of the trailer chosen on the left side, shown by selectedSTailerContainer; Init
    /// replaces it.
    /// </summary>
    public List<ItemHolder> itemHoldersselectedSTailer = new List<ItemHolder>();
    public ItemContainer selectedSTailerContainer;

    /// <summary>
    /// Working copy of the trailer chosen on the right side, shown by
    /// selectedSTailerContainerSecond.
    /// </summary>
    public List<ItemHolder> itemHoldersselectedSTailerSecond = new List<ItemHolder>();
    public ItemContainer selectedSTailerContainerSecond;

    [SerializeField]
    private Selectable
        selectedSTailerContainerInvoker;

    [SerializeField]
    private Selectable
        selectedSTailerContainerSecondInvoker;

    /// <summary>
    /// Set by manageContainer so that the next left OnStart hook skips its write-back once.
    /// SetDataToContainers has already saved by then, and the left option already points at the new
    /// trailer.
    /// </summary>
    bool
        clickedManageButton;

    /// <summary>
    /// The base two-argument Init runs first. Then each side gets a fresh list of
    /// containerItemSlotCount holders from InventoryController and its container is bound to that
    /// list. The flag is reset so that a stale manageContainer request cannot suppress a save.
    /// </summary>
    public void Init(int toPrinterItemSlotCount, int fromPrinterItemSlotCount, int containerItemSlotCount) {
        this.Init(toPrinterItemSlotCount, fromPrinterItemSlotCount);
        itemHoldersselectedSTailer = MonoSingleton<InventoryController>.Instance.GetListHolders(containerItemSlotCount);
        itemHoldersselectedSTailerSecond = MonoSingleton<InventoryController>.Instance.GetListHolders(containerItemSlotCount);
        selectedSTailerContainer.Setup(itemHoldersselectedSTailer);
        selectedSTailerContainerSecond.Setup(itemHoldersselectedSTailerSecond);

        selectedSTailerContainer.CreateChangePanelSetLastSelectedOnSelectAction(changePanel);
        selectedSTailerContainerSecond.CreateChangePanelSetLastSelectedOnSelectAction(changePanel);

        clickedManageButton = false;
    }

    /// <summary>
    /// Opens trailer containerId on the left with option 2 on the right. The loop counts container
    /// trailers before containerId, so containerId must not exceed the magazine count. Example:
    /// magazine [Container, Tank, Container, Container] with containerId 3 gives selected 2, so the
    /// left option is 5 and the left dropdown value is 4.
    /// </summary>
    public void manageContainer(int containerId) {
        int selected = 0;
        for (int i = 0; i < containerId; i++) {
            if (shredderPrinterPanel.semiTrailersInMagazine[i] != null &&
                shredderPrinterPanel.semiTrailersInMagazine[i].semiType == Trailer.SemiTruckType.Container) {
                selected++;
            }
        }

        // The current selections are saved before they are overwritten below, because the left
        // OnStart hook will skip its own save.
        SetDataToContainers();
        clickedManageButton = true;
        selectedLeftOption = 3 + selected;
        selectedRightOption = 2;
        changeLeftOptions();
        onChnageInventoryDropDownLeft(selectedLeftOption - 1);
        onChnageInventoryDropDownRight(selectedRightOption);
        // dontUpdate brackets the direct dropdown value writes, since the panel state has already
        // been applied by the explicit calls above. The left value is one less than
        // selectedLeftOption, while the right value equals selectedRightOption.
        dontUpdate = true;
        leftDropDown.value = 2 + selected;
        rightDropDown.value = 2;

        dontUpdate = false;
        CreateNavigation(true, true);
    }

    /// <summary>
    /// Closing the dropdown writes both sides' holders back into their trailers.
    /// </summary>
    public override void Disable() {
        SetDataToContainers();
    }

    /// <summary>
    /// Each side's holders are written to the trailer its option number names, found by counting
    /// container trailers from 3. Options below 3 need no write-back.
    /// </summary>
    public void SetDataToContainers() {
        if (selectedLeftOption >= 3) {
            int selected = 3;
            for (int i = 0; i < shredderPrinterPanel.semiTrailersInMagazine.Count; i++) {
                if (shredderPrinterPanel.semiTrailersInMagazine[i] != null &&
                    shredderPrinterPanel.semiTrailersInMagazine[i].semiType == Trailer.SemiTruckType.Container) {
                    if (selectedLeftOption == selected) {
                        ((ShredderSemiContainer)shredderPrinterPanel.semiTrailersInMagazine[i]).setFromPanelToContainer(itemHoldersselectedSTailer);
                        break;
                    }

                    selected++;
                }
            }
        }

        if (selectedRightOption >= 3) {
            int selected = 3;
            for (int i = 0; i < shredderPrinterPanel.semiTrailersInMagazine.Count; i++) {
                if (shredderPrinterPanel.semiTrailersInMagazine[i] != null &&
                    shredderPrinterPanel.semiTrailersInMagazine[i].semiType == Trailer.SemiTruckType.Container) {
                    if (selectedRightOption == selected) {
                        ((ShredderSemiContainer)shredderPrinterPanel.semiTrailersInMagazine[i]).setFromPanelToContainer(
                            itemHoldersselectedSTailerSecond);
                        break;
                    }

                    selected++;
                }
            }
        }
    }

    /// <summary>
    /// Copies the trailer's items into holders in order and clears the rest. Example: 3 items and
    /// 10 holders fill holders 0 to 2 and null 3 to 9. The trailer's item count must not exceed
    /// holders.Count. The slots are then refreshed so the view shows the new contents.
    /// </summary>
    public void fillSelectedSTailerContainer(List<ItemHolder> holders, ItemContainer container, int id) {
        int i = 0;
        for (; i < ((ShredderSemiContainer)shredderPrinterPanel.semiTrailersInMagazine[id]).items.Count; i++) {
            holders[i].CurrentItem = ((ShredderSemiContainer)shredderPrinterPanel.semiTrailersInMagazine[id]).items[i];
        }

        for (; i < holders.Count; i++) {
            holders[i].CurrentItem = null;
        }

        foreach (Slot slot in container.DragElements) {
            slot.Refresh();
        }
    }


    /// <summary>
    /// Adds one option per container trailer, leaving out the one already chosen on the right so
    /// the same trailer cannot be open on both sides.
    /// </summary>
    public override void changeLeftOptionsAdditional(List<TMP_Dropdown.OptionData> leftOptions) {
        int selected = 3;

        for (int i = 0; i < shredderPrinterPanel.semiTrailersInMagazine.Count; i++) {
            if (shredderPrinterPanel.semiTrailersInMagazine[i] != null &&
                shredderPrinterPanel.semiTrailersInMagazine[i].semiType == Trailer.SemiTruckType.Container) {
                if (selectedRightOption != selected) {
                    leftOptions.Add(new TMP_Dropdown.OptionData(
                        ((ShredderSemiContainer)shredderPrinterPanel.semiTrailersInMagazine[i]).containerName,
                        shredderPrinterPanel.iconContainer));
                }

                // The counter advances even for the skipped trailer, so every trailer keeps the
                // same option number on both sides.
                selected++;
            }
        }
    }

    /// <summary>
    /// Mirror of changeLeftOptionsAdditional: leaves out the trailer already chosen on the left.
    /// </summary>
    public override void changeRightOptionsAdditional(List<TMP_Dropdown.OptionData> rightOptions) {
        int selected = 3;

        for (int i = 0; i < shredderPrinterPanel.semiTrailersInMagazine.Count; i++) {
            if (shredderPrinterPanel.semiTrailersInMagazine[i] != null &&
                shredderPrinterPanel.semiTrailersInMagazine[i].semiType == Trailer.SemiTruckType.Container) {
                if (selectedLeftOption != selected) {
                    rightOptions.Add(new TMP_Dropdown.OptionData(
                        ((ShredderSemiContainer)shredderPrinterPanel.semiTrailersInMagazine[i]).containerName,
                        shredderPrinterPanel.iconContainer));
                }

                selected++;
            }
        }
    }

    /// <summary>
    /// Saves the left holders into the trailer that selectedLeftOption names at this point.
    /// manageContainer's one-time flag makes this hook return without saving.
    /// </summary>
    protected override void onChnageInventoryDropDownLeftOnStart(int id) {
        if (clickedManageButton) {
            clickedManageButton = false;
            return;
        }

        if (selectedLeftOption >= 3) {
            int selected = 3;
            for (int i = 0; i < shredderPrinterPanel.semiTrailersInMagazine.Count; i++) {
                if (shredderPrinterPanel.semiTrailersInMagazine[i] != null &&
                    shredderPrinterPanel.semiTrailersInMagazine[i].semiType == Trailer.SemiTruckType.Container) {
                    if (selectedLeftOption == selected) {
                        ((ShredderSemiContainer)shredderPrinterPanel.semiTrailersInMagazine[i]).setFromPanelToContainer(itemHoldersselectedSTailer);
                        break;
                    }

                    selected++;
                }
            }
        }
    }

    /// <summary>
    /// A base option hides the trailer view and moves the chosen base container to the left slot. A
    /// trailer option shows the trailer view and loads the matching trailer's items into the left
    /// holders.
    /// </summary>
    protected override void onChnageInventoryDropDownLeftOnEnd(int id) {
        if (selectedLeftOption < 3) {
            selectedSTailerContainer.gameObject.SetActive(false);
            getContainerById(selectedLeftOption).GetComponent<RectTransform>().anchoredPosition =
                new Vector2(leftInventoryPosition.anchoredPosition.x,
                    leftInventoryPosition.anchoredPosition.y);
        }
        else {
            selectedSTailerContainer.gameObject.SetActive(true);
            int selected = 3;
            for (int i = 0; i < shredderPrinterPanel.semiTrailersInMagazine.Count; i++) {
                if (shredderPrinterPanel.semiTrailersInMagazine[i] != null &&
                    shredderPrinterPanel.semiTrailersInMagazine[i].semiType == Trailer.SemiTruckType.Container) {
                    if (selectedLeftOption == selected) {
                        fillSelectedSTailerContainer(itemHoldersselectedSTailer, selectedSTailerContainer,
                            i);
                        break;
                    }

                    selected++;
                }
            }
        }
    }

    /// <summary>
    /// Right-side counterpart of the left OnStart hook, with no manageContainer skip.
    /// </summary>
    protected override void onChnageInventoryDropDownRightOnStart(int id) {
        if (selectedRightOption >= 3) {
            int selected = 3;
            for (int i = 0; i < shredderPrinterPanel.semiTrailersInMagazine.Count; i++) {
                if (shredderPrinterPanel.semiTrailersInMagazine[i] != null &&
                    shredderPrinterPanel.semiTrailersInMagazine[i].semiType == Trailer.SemiTruckType.Container) {
                    if (selectedRightOption == selected) {
                        ((ShredderSemiContainer)shredderPrinterPanel.semiTrailersInMagazine[i]).setFromPanelToContainer(
                            itemHoldersselectedSTailerSecond);
                        break;
                    }

                    selected++;
                }
            }
        }
    }

    /// <summary>
    /// Right-side counterpart of the left OnEnd hook, using rightInventoryPosition and the second
    /// holder list.
    /// </summary>
    protected override void onChnageInventoryDropDownRightOnEnd(int id) {
        if (selectedRightOption < 3) {
            selectedSTailerContainerSecond.gameObject.SetActive(false);
            getContainerById(selectedRightOption).GetComponent<RectTransform>().anchoredPosition =
                new Vector2(rightInventoryPosition.anchoredPosition.x,
                    rightInventoryPosition.anchoredPosition.y);
        }
        else {
            selectedSTailerContainerSecond.gameObject.SetActive(true);
            int selected = 3;
            for (int i = 0; i < shredderPrinterPanel.semiTrailersInMagazine.Count; i++) {
                if (shredderPrinterPanel.semiTrailersInMagazine[i] != null &&
                    shredderPrinterPanel.semiTrailersInMagazine[i].semiType == Trailer.SemiTruckType.Container) {
                    if (selectedRightOption == selected) {
                        fillSelectedSTailerContainer(itemHoldersselectedSTailerSecond,
                            selectedSTailerContainerSecond, i);

                        break;
                    }

                    selected++;
                }
            }
        }
    }


    /// <summary>
    /// Any trailer option maps to the single shared left trailer view, whose contents depend on
    /// which trailer was last loaded.
    /// </summary>
    protected override ItemContainer GetLeftContainer() {
        if (selectedLeftOption < 3) {
            return getContainerById(selectedLeftOption);
        }

        return selectedSTailerContainer;
    }

    /// <summary>
    /// Right-side counterpart of GetLeftContainer.
    /// </summary>
    protected override ItemContainer GetRightContainer() {
        if (selectedRightOption < 3) {
            return getContainerById(selectedRightOption);
        }

        return selectedSTailerContainerSecond;
    }
}
