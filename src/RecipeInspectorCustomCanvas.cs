/*
 * A recipe inspector window for a printer. Open binds a recipe slot and resets the desired amount
 * to 1. ShowRecipeInfo fills the requirement rows, colours the panel's resource counters and tints
 * the add button. Try_StartCrafting checks the request and pushes CraftData into craftQueue.
 * Mat-use recipes are handled in one of two ways. A partial one is split into one order per
 * printable component. A full one (matUseFullItem) is queued as that many separate single-unit
 * orders. Items listed in UnprintableItemsIds are never queued. The class also handles controller
 * cancel and scroll input. It shows a not-enough-space notice while the panel reports a full
 * output, or for 1.5 s when a request is refused.
 */
using GalaxyCSharp.GalaxyInstance_;
using JetBrains.Annotations;
using Evlemex.OccupyMars.UI.ChangePanel;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RecipeInspectorCustomCanvas : RecipeInspector, IUICancelElement
{
    public delegate void OnAddButtonValueChanged(bool isActive);

    /// <summary>
    /// This is invoked from RefreshAddButton with whether the add button currently looks enabled.
    /// </summary>
    public OnAddButtonValueChanged onAddButtonValueChanged;
    public CraftingQueue craftQueue;
    private Coroutine corDesireNumber;
    /// <summary>
    /// Hidden while the inspector is open and shown again by hide.
    /// </summary>
    public GameObject impostorGameobject;

    public TMP_InputField desiredAmountTmp;
    [SerializeField] protected Scrollbar scrollVerticalRequirements;
    [SerializeField] protected Scrollbar scrollVerticalQueue;
    [SerializeField] protected ButtonKeepSelectedStatus buttonKeepSelectedStatusRecipeSlot;

    [SerializeField] public List<GameObject> notCloseInpectorObjects = new List<GameObject>();

    [Header("Add button")]
    [SerializeField] protected Button addButton;
    [SerializeField] protected Color inactiveColor;
    [SerializeField] protected Color normalColor;
    [SerializeField] protected TextMeshProUGUI addButtonText;
    [SerializeField] protected Image addButtonImage;
    [SerializeField] private CraftingQueueCustomDevice craftingQueueCustomDevice;
    [SerializeField] private GameObject notEnoughSpaceNotification;

    [SerializeField] protected Printer3DPanel printerPanel;

    public bool isOpened()
    {
        if (m_Window.IsOpen)
            return true;

        return false;
    }

    public Printer3DPanel PrinterPanel => printerPanel;
    #region Mono behaviour
    /// <summary>
    /// Start subscribes to two events and OnDestroy removes the same two handlers, so both notices
    /// stay tied to this object's lifetime.
    /// </summary>
    void Start()
    {
        PrinterPanel.printerInventoryFull += EnableNotEnoughSpaceNotification;
        craftingQueueCustomDevice.NotEnoughSpaceInPrinterInventory += StartNotEnoughSpaceInPrinterInfoCoroutine;
    }

    void OnDestroy()
    {
        PrinterPanel.printerInventoryFull -= EnableNotEnoughSpaceNotification;
        craftingQueueCustomDevice.NotEnoughSpaceInPrinterInventory -= StartNotEnoughSpaceInPrinterInfoCoroutine;
    }

    #endregion

    /// <summary>
    /// This counts queued elements whose result has matUseFullItem. Full mat-use items are queued
    /// one per element, so this equals the number of trailers waiting to print.
    /// </summary>
    public int checkHowManyFullMatusesInQueue()
    {
        int fullMatuses = 0;

        QueueElement[] queueElements = craftQueue.m_Queue.ToArray();

        foreach(QueueElement element in queueElements)
        {
           if(element.m_CraftData.Result.HasProperty("matUseFullItem")) // jak ma ten wlasciwosc to znaczy ze to mat use
            {
                fullMatuses++;
            }
        }

        return fullMatuses;
    }

    #region Gui Events
    /// <summary>
    /// Without a panel, every recipe ingredient times the desired amount must be in m_Inventory.
    /// With a panel, each resourcesOwn label must parse to at least the matching resourcesReq
    /// label. For example, "5" against "8" fails. In that branch each passing index sets canStart
    /// to true, so the outcome rests on the labels alone. The labels must hold plain integers, or
    /// int.Parse throws.
    /// </summary>
    private bool CheckCanStartCrafting()
    {
        bool canStart = m_CurrentDesiredAmount > 0;

        if (!printerPanel)
        {
            foreach (RequiredItem ri in m_InspectedItem.Recipe.RequiredItems)
            {
                if (ri.Amount * m_CurrentDesiredAmount > m_Inventory.GetItemCount(ri.Name))
                {
                    canStart = false;
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < printerPanel.resourcesOwn.Length; i++)
            {
                if (int.Parse(printerPanel.resourcesOwn[i].text) >= int.Parse(printerPanel.resourcesReq[i].text))
                    canStart = true;
                else
                {
                    canStart = false;
                    break;
                }
            }
        }
        return canStart;
    }

    public override void Try_StartCrafting()
    {
        bool canStart = CheckCanStartCrafting() && !InspectedSlot.Locked;

        int checkFullMatUses = checkHowManyFullMatusesInQueue();
        

        // This limit applies only to full mat-use items on a shredder panel. For example, 8
        // trailers in the magazine, plus 2 queued, plus 3 requested makes 13, which is over 12, so
        // nothing is queued and the notice flashes.
        if (matUseFullItem && printerPanel is ShredderPrinterPanel && ((ShredderPrinterPanel)printerPanel).GetHowManyTrailersInMagazine() + checkFullMatUses + m_CurrentDesiredAmount > 12)
        {
            canStart = false;
            StartCoroutine(NotEnoughSpaceInPrinterInfoCoroutine());
        }

        if (canStart)
        {
            if (m_InspectedMatUse)
            {
                // Each printable component becomes its own order for its amount times the desired
                // count. For example, a component needing 3, with 2 requested, gives Amount 6.
                if (!matUseFullItem)
                {
                    ItemDatabase itemDatabase = MonoSingleton<InventoryController>.Instance.Database;
                    bool setBackToZero = true;
                    foreach (BuildingRequiredComponents rc in m_InspectedMatUse.m_RequiredComponents)
                    {
                        itemDatabase.FindItemByName(rc.m_Components.Name, out var item);
                        if (printerPanel.UnprintableItemsIds.Count == 0 || (printerPanel.UnprintableItemsIds.Count > 0 && !printerPanel.UnprintableItemsIds.Contains(item.Id)))
                        {
                            var craftData = new CraftData
                            {
                                Result = item,
                                Amount = rc.m_ComonentsAmmount * m_CurrentDesiredAmount
                            };
                            craftQueue.Try_CraftItem(craftData);
                            // setBackToZero makes the panel reset run only once, right after the
                            // first component order is submitted.
                            if (setBackToZero && printerPanel)
                            {
                                printerPanel.setReqToZero();
                                setBackToZero = false;
                            }
                        }
                    }
                    m_CurrentDesiredAmount = 1;
                }
                else
                {
                    // Each unit becomes a separate order of Amount 1. This keeps the count in
                    // checkHowManyFullMatusesInQueue equal to the number of trailers.
                    for (int i = 0;i < m_CurrentDesiredAmount; i++)
                    {
                        if (printerPanel.UnprintableItemsIds.Count == 0 || (printerPanel.UnprintableItemsIds.Count > 0 && !printerPanel.UnprintableItemsIds.Contains(m_InspectedItem.Id)))
                        {
                            var craftData = new CraftData
                            {
                                Result = m_InspectedItem,
                                Amount = 1
                            };
                            craftQueue.Try_CraftItem(craftData);
                        }
                    }
                    m_CurrentDesiredAmount = 1;
                    if (printerPanel)
                    {
                        printerPanel.setReqToZero();
                    }

                }
                // The view is redrawn with the amount reset to 1.
                ShowRecipeInfo(m_InspectedItem);
            }
            else
            {
                CraftData craftData;

                

                // Pack items are ordered as single units. For example, 3 packs with an ItemPack
                // default of 10 make an Amount of 30.
                if (m_InspectedItem.HasProperty("ItemPack"))
                {
                    craftData = new CraftData
                    {
                        Result = m_InspectedItem,
                        Amount = m_CurrentDesiredAmount * m_InspectedItem.GetPropertyByName("ItemPack").Int.Default
                    };
                }
                else
                {
                    craftData = new CraftData
                    {
                        Result = m_InspectedItem,
                        Amount = m_CurrentDesiredAmount
                    };
                }
                bool didStartCraft = false;

                // An unprintable item leaves didStartCraft false, so the amount and panel
                // requirements stay as they were.
                if (printerPanel.UnprintableItemsIds.Count == 0 || (printerPanel.UnprintableItemsIds.Count > 0 && !printerPanel.UnprintableItemsIds.Contains(m_InspectedItem.Id)))
                    didStartCraft = craftQueue.Try_CraftItem(craftData);

                if (didStartCraft)
                {
                    m_CurrentDesiredAmount = 1;
                    if (printerPanel)
                    {
                        printerPanel.setReqToZero();
                    }

                    ShowRecipeInfo(m_InspectedItem);
                }
            }
        }
    }

    /// <summary>
    /// This closes the window, clears the panel requirements, forgets the slot, shows the impostor
    /// object again and clears the slot button highlight.
    /// </summary>
    private void hide()
    {
        if (m_Window)
        {
            m_Window.Close();
        }

        if (printerPanel)
        {
            printerPanel.setReqToZero();
        }

        InspectedSlot = null;
        if (impostorGameobject)
            impostorGameobject.SetActive(true);

        buttonKeepSelectedStatusRecipeSlot.DeselectAll();
    }
    #endregion



    #region Control

    /// <summary>
    /// Left empty, so releasing the pointer on a slot does none of the base handling.
    /// </summary>
    protected override void On_Slot_PointerUp(BaseEventData data, RecipeSlot slot)
    {
    }

    /// <summary>
    /// Without a panel this is the base display. With a panel, requirement rows come from the
    /// mat-use components when a mat-use is inspected, and from the recipe's items otherwise.
    /// </summary>
    protected override void ShowRecipeInfo(ItemData itemData)
    {
        ItemDatabase itemDatabase = MonoSingleton<InventoryController>.Instance.Database;
        if (!printerPanel)
        {
            base.ShowRecipeInfo(itemData);
        }
        else
        {
            if (m_InspectedMatUse)
            {

                ShowItemInfo(itemData);

                // Row i shows component i. Rows beyond the component count, and rows for
                // unprintable components, are blanked with an empty Set.
                for (int i = 0; i < m_RequiredItemsTable.Length; i++)
                {
                    var row = m_RequiredItemsTable[i];

                    if (m_InspectedMatUse.m_RequiredComponents.Count > i)
                    {
                        BuildingRequiredComponents rc = m_InspectedMatUse.m_RequiredComponents[i];

                        itemDatabase.FindItemByName(rc.m_Components.Name, out var item);
                        if (printerPanel.UnprintableItemsIds.Count == 0 || (printerPanel.UnprintableItemsIds.Count > 0 && !printerPanel.UnprintableItemsIds.Contains(item.Id)))
                        {
                            // The multiplier is clamped to at least 1, so a zero amount still
                            // shows per-unit needs. For example, 4 per unit with 3 requested shows
                            // 12.
                            int requiredCount = rc.m_ComonentsAmmount * Mathf.Clamp(m_CurrentDesiredAmount, 1, int.MaxValue);
                            row.Set(rc.m_ComonentsAmmount, item, requiredCount, m_Inventory.GetItemCount(rc.m_Components.Name));
                        }
                        else
                        {
                            row.Set(0, "", 0, 0);
                        }
                    }
                    else
                    {
                        row.Set(0, "", 0, 0);
                    }
                }

                if (m_TotalTime)
                    m_TotalTime.text = string.Format("ETA: {0}s", (itemData.Recipe.Duration * m_CurrentDesiredAmount).ToString());

                desiredAmountTmp.text = (m_CurrentDesiredAmount > 0 ? "x" : "") + m_CurrentDesiredAmount.ToString();





                // A counter turns red when the amount owned, parsed from its label, is below the
                // matching required label, and white otherwise.
                for (int a = 0; a < printerPanel.resourcesOwn.Length; a++)
                {
                    if (int.Parse(printerPanel.resourcesOwn[a].text) >= int.Parse(printerPanel.resourcesReq[a].text))
                        printerPanel.resourcesOwn[a].color = Color.white;
                    else
                        printerPanel.resourcesOwn[a].color = Color.red;
                }
            }
            else
            {
                ShowItemInfo(itemData);

                for (int i = 0; i < m_RequiredItemsTable.Length; i++)
                {
                    var row = m_RequiredItemsTable[i];

                    if (itemData.Recipe.RequiredItems.Length > i)
                    {
                        RequiredItem ri = itemData.Recipe.RequiredItems[i];

                        itemDatabase.FindItemByName(ri.Name, out var item);

                        if (printerPanel.UnprintableItemsIds.Count == 0 || (printerPanel.UnprintableItemsIds.Count > 0 && !printerPanel.UnprintableItemsIds.Contains(item.Id)))
                        {
                            int requiredCount = ri.Amount * Mathf.Clamp(m_CurrentDesiredAmount, 1, int.MaxValue);
                            row.Set(ri.Amount, item, requiredCount, m_Inventory.GetItemCount(ri.Name));
                        }
                        else
                        {
                            row.Set(0, "", 0, 0);
                        }
                    }
                    else
                    {
                        row.Set(0, "", 0, 0);
                    }
                }

                if (m_TotalTime)
                    m_TotalTime.text = string.Format("ETA: {0}s", (itemData.Recipe.Duration * m_CurrentDesiredAmount).ToString());

                desiredAmountTmp.text = (m_CurrentDesiredAmount > 0 ? "x" : "") + m_CurrentDesiredAmount.ToString();

                for (int a = 0; a < printerPanel.resourcesOwn.Length; a++)
                {
                    if (int.Parse(printerPanel.resourcesOwn[a].text) >= int.Parse(printerPanel.resourcesReq[a].text))
                        printerPanel.resourcesOwn[a].color = Color.white;
                    else
                        printerPanel.resourcesOwn[a].color = Color.red;
                }
            }

            bool canStartCrafting = CheckCanStartCrafting() && !InspectedSlot.Locked;



            RefreshAddButton(canStartCrafting);
        }

        desiredAmountTmp.text = m_CurrentDesiredAmount.ToString();
    }

    public void refresh()
    {
        ShowRecipeInfo(m_InspectedItem);
    }
    /// <summary>
    /// Only the colours change here. The button's interactable state is left as it is, so
    /// Try_StartCrafting still does its own checks.
    /// </summary>
    private void RefreshAddButton(bool canStartCrafting)
    {
        if (!canStartCrafting)
        {
            addButton.image.color = inactiveColor;
            addButtonImage.color = inactiveColor;
            addButtonText.color = inactiveColor;

        }
        else
        {
            addButton.image.color = normalColor;
            addButtonImage.color = normalColor;
            addButtonText.color = Color.white;
        }

        if (onAddButtonValueChanged != null)
            onAddButtonValueChanged(canStartCrafting);
    }

    /// <summary>
    /// This applies a relative step, such as +1 or -1, through the same clamping as a typed amount.
    /// </summary>
    public void TryAddAmount(int value)
    {
        if (m_InspectedItem == null)
            return;

        TryChangeAmount(m_CurrentDesiredAmount + value);
    }

    public void TryChangeAmount(int value)
    {
        if (m_InspectedItem == null)
            return;

        // The amount is held between 1 and enough to fill every output slot. For example, a
        // StackSize of 50 with 4 slots caps it at 200, and a typed 0 becomes 1.
        m_CurrentDesiredAmount = Mathf.Clamp(value, 1, m_InspectedItem.StackSize * printerPanel.fromPrinterItemSlotCount);
        if (printerPanel)
        {
            printerPanel.setReqToZero();
        }
        ShowRecipeInfo(m_InspectedItem);
    }

    /// <summary>
    /// The base step buttons do nothing here. Amount changes go through TryAddAmount and
    /// TryChangeAmount instead.
    /// </summary>
    public override void TryIncreaseAmount() { }
    public override void TryDecreaseAmount() { }

    /// <summary>
    /// int.Parse throws FormatException on empty or non-numeric text.
    /// </summary>
    public void TrySetAmount(string value)
    {
        int amount = int.Parse(value);
        TryChangeAmount(amount);

    }

    #endregion

    #region event Sys
    #region Setup

    /// <summary>
    /// Waiting one frame lets Open activate the window before the add button is selected.
    /// </summary>
    public IEnumerator SelectAfterFrame()
    {
        yield return null;
        EventSystem.current.SetSelectedGameObject(GetFirstSelected());
    }

    /// <summary>
    /// This registers the inspector for controller cancel handling, opens the window and resets the
    /// amount to 1. It also decides whether the inspected item is a full mat-use, which changes how
    /// Try_StartCrafting queues it.
    /// </summary>
    public void Open(RecipeSlot slot)
    {
        GameControllerSecond.MasterChangePanel.AddSelectableQueueElementIfNoExist(this);
        StartCoroutine(SelectAfterFrame());
        if (m_Window)
        {
            m_Window.Open();
        }

        if (impostorGameobject)
            impostorGameobject.SetActive(false);

        if (printerPanel)
        {
            printerPanel.setReqToZero();
        }

        InspectedSlot = slot;
        m_InspectedItem = slot.Result;
        m_InspectedMatUse = slot.matUse;
        if (m_InspectedMatUse) // czy mat use jest zapleniony dzieki temu wiem czy jest to mat use czy nie.
        {
            matUseFullItem = m_InspectedItem.HasProperty("matUseFullItem"); // jesli sprzedana item ma to znaczy ze to cale matuse
        }
        else
            matUseFullItem = false;
        m_CurrentDesiredAmount = 1;

        ShowRecipeInfo(m_InspectedItem);

        // This runs once per slot. It walks down the input field's hierarchy through each first
        // child, and also adds each second child it meets, so the slot's ignoreDeselect list
        // covers the field and its nested parts.
        if (!slot.ignoreDeselect.Contains(desiredAmountTmp.gameObject))
        {
            slot.ignoreDeselect.Add(desiredAmountTmp.gameObject);
            GameObject current = desiredAmountTmp.gameObject;
            while (current.transform.childCount > 0)
            {
                if (current.transform.childCount > 1)
                {
                    slot.ignoreDeselect.Add(current.transform.GetChild(1).gameObject);
                }
                current = current.transform.GetChild(0).gameObject;
                slot.ignoreDeselect.Add(current);
            }
        }
    }

    /// <summary>
    /// Cancel is always consumed. The element asks to be removed from the navigation stack, and the
    /// previous selection is restored.
    /// </summary>
    public bool OnCancel(out bool removeElement)
    {
        removeElement = true;
        OnCancelForce();
        GameControllerSecond.MasterChangePanel.SelectLastSelected();
        return true;
    }
    public void OnCancelForce()
    {
        hide();
    }
    /// <summary>
    /// Each unit of input moves both scrollbars by half their handle size. For example, a size of
    /// 0.2 and a value of 1 adds 0.1.
    /// </summary>
    public bool OnScrollVertical(float value)
    {
        scrollVerticalQueue.value += value * (scrollVerticalQueue.size / 2);
        scrollVerticalRequirements.value += value * (scrollVerticalRequirements.size / 2);
        return true;
    }

    /// <summary>
    /// Horizontal input is not consumed, so it passes on to other handlers.
    /// </summary>
    public bool OnScrollHorizontal(float value)
    {
        return false;
    }

    public GameObject GetFirstSelected()
    {
        return addButton.gameObject;
    }

    public virtual void OnEndEditInputField(string value)
    {
        TryChangeAmount(int.Parse(value));
    }
    #endregion

    #endregion

    #region Not enough space procedure
    /// <summary>
    /// The panel's printerInventoryFull event drives this for as long as the output stays full. The
    /// coroutine below only flashes it.
    /// </summary>
    private void EnableNotEnoughSpaceNotification(bool enable)
    {
        notEnoughSpaceNotification.SetActive(enable);
    }

    private void StartNotEnoughSpaceInPrinterInfoCoroutine()
    {
        StartCoroutine(NotEnoughSpaceInPrinterInfoCoroutine());
    }

    /// <summary>
    /// This shows the notice for 1.5 s, used when a request is refused for lack of space.
    /// </summary>
    private IEnumerator NotEnoughSpaceInPrinterInfoCoroutine()
    {
        EnableNotEnoughSpaceNotification(true);
        yield return new WaitForSeconds(1.5f);
        EnableNotEnoughSpaceNotification(false);
    }

    #endregion
}
