/*
 * Drives a two-pane item transfer view for a printer panel. Each of two dropdowns picks one of
 * three containers, with ids 0, 1 and 2 mapped by getContainerById, and the two sides never pick
 * the same container. Each dropdown lists, in id order, only the two ids the other side has not
 * taken, so an index is turned into an id by skipping the other side's id. A change on one side
 * turns on the two chosen containers and moves the chosen one to its side's anchor. It then
 * rewires controller navigation and transfer targets between the pair and rebuilds the other
 * dropdown's options. dontUpdate makes both change handlers return early while code sets dropdown
 * values.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PrinterPanelInventoryDropDown : MonoBehaviour
{
    [SerializeField] protected Printer3DPanel printerPanel;

    [SerializeField] protected TMP_Dropdown leftDropDown;
    [SerializeField] protected TMP_Dropdown rightDropDown;

    [SerializeField] protected Image leftAvatar;
    [SerializeField] protected Image rightAvatar;

    [SerializeField] protected RectTransform leftInventoryPosition;
    [SerializeField] protected RectTransform rightInventoryPosition;

    /// <summary>
    /// Container ids picked by each side, not dropdown indices.
    /// </summary>
    [SerializeField] protected int selectedLeftOption;
    [SerializeField] protected int selectedRightOption = 1;

    [HideInInspector] public List<ItemHolder> m_inventoryPlayer;
    [HideInInspector] public List<ItemHolder> itemHoldersToPrinter = new List<ItemHolder>();
    [HideInInspector] public List<ItemHolder> itemHoldersFromPrinter = new List<ItemHolder>();

    [SerializeField] public ItemContainer ContainerPlayer;
    [SerializeField] public ItemContainer ContainerToPrinter;
    [SerializeField] public ItemContainer ContainerFromPrinter;

    [SerializeField] public Selectable containerPlayerInvoker;
    [SerializeField] public Selectable containerToPrinterInvoker;
    [SerializeField] public Selectable containerFromPrinterInvoker;

    /// <summary>
    /// Set while code assigns a dropdown value, so the change handlers ignore that assignment.
    /// </summary>
    protected bool dontUpdate;

    /// <summary>
    /// Cleared by disableDefaultSelect to keep the current picks for one Enable.
    /// </summary>
    protected bool defaultSelect = true;
    [SerializeField] protected List<GameObject> gameObjectToEnableAfterFrame = new List<GameObject>();

    [SerializeField] protected Evlemex.OccupyMars.UI.ChangePanel.ChangePanel changePanel;

	private List<TMP_Dropdown.OptionData> leftOptions = new List<TMP_Dropdown.OptionData>();
    private List<TMP_Dropdown.OptionData> rightOptions = new List<TMP_Dropdown.OptionData>();

    public void Init(int toPrinterItemSlotCount, int fromPrinterItemSlotCount)
    {
        // Both printer-side holder lists are sized by the slot counts passed in, and each
        // container is bound to its list.
        m_inventoryPlayer = InventoryController.Instance.GetInventoryCollection();
        itemHoldersToPrinter = InventoryController.Instance.GetListHolders(toPrinterItemSlotCount);
        itemHoldersFromPrinter = InventoryController.Instance.GetListHolders(fromPrinterItemSlotCount);

        ContainerPlayer.Setup(m_inventoryPlayer);
        ContainerToPrinter.Setup(itemHoldersToPrinter);
        ContainerFromPrinter.Setup(itemHoldersFromPrinter);

        // Each container reports its selections to changePanel.
        ContainerPlayer.CreateChangePanelSetLastSelectedOnSelectAction(changePanel);
        ContainerToPrinter.CreateChangePanelSetLastSelectedOnSelectAction(changePanel);
        ContainerFromPrinter.CreateChangePanelSetLastSelectedOnSelectAction(changePanel);
    }

    public void disableDefaultSelect()
    {
        defaultSelect = false;
    }

    public virtual void Disable()
    {

    }

    public void Enable()
    {
        if (defaultSelect)
        {
            // The default pick is id 0 on the left and id 2 on the right. initializeLeftDropDown
            // lists ids 0 and 1 on the left and keeps id 0 there. initializeRightDropDown then
            // passes index 1: the right list skips id 0, so index 1 is id 2.
            selectedLeftOption = 0;
            selectedRightOption = 2;

            initializeLeftDropDown();
            initializeRightDropDown();

            // The dropdown values are then set under dontUpdate to match that state: left index 0
            // (id 0) and right index 1 (id 2).
            dontUpdate = true;
            leftDropDown.value = 0;
            rightDropDown.value = 1;

            lastLeftDropdownValue = 0; 
            lastRightDropdownValue = 1;
            dontUpdate = false;
        } else
        {
            // Skipping the reset applies to one Enable only; the next Enable resets again.
            defaultSelect = true;
        }

        foreach (var o in gameObjectToEnableAfterFrame)
        {
            // The listed objects are turned off now and back on one frame later by the coroutine.
            o.SetActive(false);
        }

        StartCoroutine(EnableGameObjectAfterFrame());
    }

    protected IEnumerator EnableGameObjectAfterFrame()
    {
        yield return null;

        foreach (var o in gameObjectToEnableAfterFrame)
        {
            o.SetActive(true);
        }
    }

    public virtual void changeLeftOptions()
    {
        // The current index is saved before the options are cleared, and RefreshOptions puts it
        // back afterwards.
        lastLeftDropdownValue = leftDropDown.value;
        leftOptions.Clear();
        leftDropDown.ClearOptions();

        if (selectedRightOption != 0)
        {
            leftOptions.Add(new TMP_Dropdown.OptionData(Language.Get(KeyTranslation.PlayerContainer), printerPanel.iconPlayerAvatar));
        }

        if (selectedRightOption != 1)
        {
            leftOptions.Add(new TMP_Dropdown.OptionData(Language.Get(KeyTranslation.PrinterContainer), printerPanel.iconShredder));
        }

        if (selectedRightOption != 2)
        {
            leftOptions.Add(new TMP_Dropdown.OptionData(Language.Get(KeyTranslation.ShredderContainer), printerPanel.iconShredder));
        }

		// Lets a subclass append extra options before they reach the dropdown.
		changeLeftOptionsAdditional(leftOptions);

		leftDropDown.AddOptions(leftOptions);

        RefreshOptions(leftDropDown, lastLeftDropdownValue);
    }

    public virtual void changeLeftOptionsAdditional(List<TMP_Dropdown.OptionData> leftOptions)
    {

    }

    public virtual void changeRightOptions()
    {
        lastRightDropdownValue = rightDropDown.value;
        rightOptions.Clear();
        rightDropDown.ClearOptions();

        if (selectedLeftOption != 0)
        {
            rightOptions.Add(new TMP_Dropdown.OptionData(Language.Get(KeyTranslation.PlayerContainer), printerPanel.iconPlayerAvatar));
        }

        if (selectedLeftOption != 1)
        {
            rightOptions.Add(new TMP_Dropdown.OptionData(Language.Get(KeyTranslation.PrinterContainer), printerPanel.iconShredder));
        }

        if (selectedLeftOption != 2)
        {
            rightOptions.Add(new TMP_Dropdown.OptionData(Language.Get(KeyTranslation.ShredderContainer), printerPanel.iconShredder));
        }

		changeRightOptionsAdditional(rightOptions);

		rightDropDown.AddOptions(rightOptions);

        RefreshOptions(rightDropDown, lastRightDropdownValue);
    }

    public virtual void changeRightOptionsAdditional(List<TMP_Dropdown.OptionData> rightOptions)
    {

    }

    protected void initializeLeftDropDown()
    {
        changeLeftOptions();
        // At this point selectedLeftOption is an id used as an index; on the left that matches
        // only while the left id sits below the right id, which holds for the default pick.
        onChnageInventoryDropDownLeft(selectedLeftOption);
    }

    protected void initializeRightDropDown()
    {
        // The right id minus one is its index only when the left id is below it, as in the default
        // left 0, right 2.
        onChnageInventoryDropDownRight(selectedRightOption - 1);
    }


    int lastLeftDropdownValue;
    int lastRightDropdownValue;

    public virtual void onChnageInventoryDropDownLeft(int id)
    {
        if (dontUpdate)
        {
            return;
        }

        onChnageInventoryDropDownLeftOnStart(id);


        // id here is the index within the left dropdown, not a container id.
        leftAvatar.sprite = leftDropDown.options[id].image;

        // At or past the right id, the index is shifted up one to skip it: with right id 1, index
        // 1 means id 2.
        if (selectedRightOption <= id)
        {

            // When the left id moves from below the right id to above it, the right list stops
            // skipping an id below right, so its index goes up by one to stay on the same
            // container.
            if (rightDropDown.value != selectedRightOption)
            {
                dontUpdate = true;
                rightDropDown.value += 1;
                dontUpdate = false;
            }

            selectedLeftOption = id + 1;
        } else
        {
            // When the left id moves from above the right id to below it, the right index goes
            // down by one, e.g. left 2 to 0 with right 1 takes the right index from 1 to 0.
            if (selectedLeftOption > selectedRightOption)
            {
                dontUpdate = true;
                rightDropDown.value -= 1;
                dontUpdate = false;
            }

            selectedLeftOption = id;
        }

        containersActivation();

        onChnageInventoryDropDownLeftOnEnd(id);

        CreateNavigation(true, false);
        // The right options are rebuilt only after the new left id is known, and the saved right
        // index keeps pointing at the same container.
        changeRightOptions();
    }

    protected virtual void onChnageInventoryDropDownLeftOnStart(int id)
    {

    }

    protected virtual void onChnageInventoryDropDownLeftOnEnd(int id)
    {
        // Moves the newly chosen left container onto the left anchor position.
        getContainerById(selectedLeftOption).GetComponent<RectTransform>().anchoredPosition =
                new Vector2(leftInventoryPosition.anchoredPosition.x, leftInventoryPosition.anchoredPosition.y);
    }

    public virtual void onChnageInventoryDropDownRight(int id)
    {
        if (dontUpdate)
        {
            return;
        }

        onChnageInventoryDropDownRightOnStart(id);

        rightAvatar.sprite = rightDropDown.options[id].image;

        if (selectedLeftOption <= id)
        {

            if (leftDropDown.value != selectedLeftOption)
            {
                dontUpdate = true;
                leftDropDown.value += 1;
                dontUpdate = false;
            }

            selectedRightOption = id + 1;
        }
        else
        {
            if (selectedRightOption > selectedLeftOption)
            {
                dontUpdate = true;
                leftDropDown.value -= 1;
                dontUpdate = false;
            }

            selectedRightOption = id;
        }

        containersActivation();

        onChnageInventoryDropDownRightOnEnd(id);

        CreateNavigation(false, true);
        changeLeftOptions();
    }

    protected virtual void onChnageInventoryDropDownRightOnStart(int id)
    {

    }

    protected virtual void onChnageInventoryDropDownRightOnEnd(int id)
    {
        getContainerById(selectedRightOption).GetComponent<RectTransform>().anchoredPosition =
                new Vector2(rightInventoryPosition.anchoredPosition.x, rightInventoryPosition.anchoredPosition.y);
    }

    protected void CreateNavigation(bool resetLeftInvoker, bool resetRightInvoker)
    {
        ItemContainer leftContainer = GetLeftContainer();
        ItemContainer rightContainer = GetRightContainer();

        // Each dropdown leads down to its container, and the container's top row leads back up;
        // CustomUpNavigationObjects needs at least one slot.
        leftDropDown.SetNavigationDown(leftContainer.UIOnSelectInvoker);
        leftContainer.CustomUpNavigationObjects[0] = leftDropDown;
        leftContainer.CreateUpRowNavigation();

        rightDropDown.SetNavigationDown(rightContainer.UIOnSelectInvoker);
        rightContainer.CustomUpNavigationObjects[0] = rightDropDown;
        rightContainer.CreateUpRowNavigation();


		// The outer tab links are cleared so tab switching only moves between the two shown
		// containers.
		leftContainer.LeftSwitchTab = null;
        rightContainer.RightSwitchTab = null;

        leftContainer.RightSwitchTab = rightContainer.UIOnSelectInvoker;
        rightContainer.LeftSwitchTab = leftContainer.UIOnSelectInvoker;

        // Each side's transfer target is the other side, which the arrow buttons rely on.
        leftContainer.TransferContainer = rightContainer;
        rightContainer.TransferContainer = leftContainer;

        if (resetLeftInvoker)
        {
            leftContainer.UIOnSelectInvoker.IntParam = 0;
        }
        if (resetRightInvoker)
        {
            rightContainer.UIOnSelectInvoker.IntParam = 0;
        }
        // Controller focus enters the view at the left container.
        changePanel.firstSelected = leftContainer.UIOnSelectInvoker.gameObject;
    }

    void containersActivation()
    {
        for (int i = 0; i < 3; i++)
        {
            // With the two sides on different ids, exactly two containers are active and the third
            // is hidden.
            if (selectedLeftOption == i || selectedRightOption == i)
            {
                getContainerById(i).gameObject.SetActive(true);
            } else
            {
                getContainerById(i).gameObject.SetActive(false);
            }
        }
    }

    protected virtual ItemContainer GetLeftContainer()
    {
        return getContainerById(selectedLeftOption);
    }

    protected virtual ItemContainer GetRightContainer()
    {
        return getContainerById(selectedRightOption);
    }

    protected ItemContainer getContainerById(int id)
    {

        switch (id)
        {
            case 0: return ContainerPlayer;
            case 1: return ContainerFromPrinter;
            case 2: return ContainerToPrinter;
        }

        // Ids outside 0..2 give null, and callers that use the result would fail on it.
        return null;
    }

    public void RefreshOptions(TMP_Dropdown dropdown, int chosenOption)
    {
        dontUpdate = true;
        // The handlers return early during this assignment, so restoring the index does not re-run
        // the selection logic.
        dropdown.value = chosenOption;
        dontUpdate = false;

        // Closes the list in case it was open during the rebuild.
        dropdown.Hide();
    }

    public void leftArrow()
    {
        ItemContainer container1;
        ItemContainer container2;

        container1 = GetLeftContainer();
        container2 = GetRightContainer();

        // Moves everything from the right container to its transfer target, the left one; the
        // right container needs at least one drag element.
        container2.TransferAllToAnotherContainer(container2.DragElements[0]);
    }

    public void rightArrow()
    {
        ItemContainer container1;
        ItemContainer container2;

        container1 = GetLeftContainer();
        container2 = GetRightContainer();

        // Moves everything from the left container to the right one; the left container needs at
        // least one drag element.
        container1.TransferAllToAnotherContainer(container1.DragElements[0]);
    }
}
