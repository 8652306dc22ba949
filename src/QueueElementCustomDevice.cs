/*
 * A queue element that prints one crafting order through a Printer3DPanel. InitializeFromTo binds
 * the source and target containers and records what the order needs. When remove is true, it
 * copies the panel's pending requirements and takes them out of the source container straight
 * away. StartCrafting hands the element, its CraftData and the target container to the panel's
 * startQueueCor. C_Update waits for power and output space, then advances the progress bar in
 * quarter-second ticks and puts the result into the target container one stack at a time.
 * Cancelling or removing the element puts the recorded requirements back, except for partial
 * mat-use entries, which use the base QueueElement behaviour.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UltimateSurvivalMod;
using UnityEngine;
using UnityEngine.UI;

public class QueueElementCustomDevice : QueueElement
{
    #region Fields
    [SerializeField] protected TextMeshProUGUI description;
    [SerializeField] protected TextMeshProUGUI amount;
    /// <summary>
    /// The panel supplies the requirement snapshot, the output-slot and power checks, and the
    /// cancel hook used below.
    /// </summary>
    [SerializeField] protected Printer3DPanel printerPanel;
    #endregion
    #region Public methods
    public virtual void InitializeFromTo(CraftData craftData, ItemContainer fromInventory, ItemContainer toInventory, bool remove, List<Printer3DPanel.ReqSmallItem> reqSmallItem = null, List<int> resourcesReq = null, bool matuseUsed = false)
    {
        // An element is bound only once, so a second call leaves the recorded requirements and the
        // source container unchanged.
        if (m_Initialized) return;
        this.m_Inventory = toInventory;
        this.m_FromInventory = fromInventory;       

        if (remove)
        {
            // These are copied into new lists, so later edits to the panel's temporary lists do
            // not change what this element gives back when it is cancelled.
            this.reqSmallItem = new List<Printer3DPanel.ReqSmallItem>(printerPanel.tempReqSmallItem);
            this.resourcesReq = new List<int>(printerPanel.tempResourcesReq);
            this.matuseUsed = printerPanel.RecipeInspector.CheckIfInspectedElementIsMatUse();

            // Materials leave the source container when the order is queued, not when printing
            // starts. Cancelling reverses this with AddRemoveFromInventory(false).
            AddRemoveFromInventory(true);
        }
        else
        {
            // The caller's lists are stored as references, not copied.
            this.reqSmallItem = reqSmallItem;
            this.resourcesReq = resourcesReq;
            this.matuseUsed = matuseUsed;
        }


        m_Result = craftData.Result;


        m_Icon.sprite = m_Result.Icon;

        if (m_ProgressBar) m_ProgressBar.fillAmount = 0;

            // This counts single items, not stacks. C_Update later subtracts one StackSize per
            // stack added.
            m_AmountToCraftRemained = craftData.Amount;
            amount.text = m_AmountToCraftRemained.ToString();
            // A TranslationName of 0 gives an empty description instead of a language lookup.
            description.text = craftData.Result.TranslationName == 0 ? "" : Language.Get(craftData.Result.TranslationName);
        

        m_CraftData = craftData;
        // The flag is set last, so StartCrafting does nothing until every field above is filled.
        m_Initialized = true;
    }

    public override void StartCrafting()
    {
        if (!m_Initialized) return;

        printerPanel.startQueueCor(this, m_CraftData, m_Inventory);        
    }

    public bool CheckIfAmountCanBeInPrinterInventory(CraftData craftData)
    {
        // This asks whether the whole order would fit in the printer's output slots if they were
        // empty.
        return printerPanel.HasEnoughInventorySpaceWhenEmpty(craftData.Result, craftData.Amount);
    }

    public override IEnumerator C_Update(CraftData craftData, ItemContainer inventory)
    {
        // The full-inventory notice is raised once before waiting and cleared at the next call
        // after the wait ends.
        if (!printerPanel.HasEmptyOrMatchingFromPrinterSlots(craftData.Result, craftData.Amount))
            printerPanel.PrinterInventoryFull(true);

        // Power and output space are both checked again every 2 seconds. Printing starts only when
        // both hold at the same time.
        while (!printerPanel.HasPower() || !printerPanel.HasEmptyOrMatchingFromPrinterSlots(craftData.Result ,craftData.Amount))
            yield return new WaitForSeconds(2);

        printerPanel.PrinterInventoryFull(false);

        float remainedTime = craftData.Result.Recipe.Duration;
        // Each outer pass is five 0.25 s ticks, so time passes in 1.25 s blocks. For example, a
        // Duration of 3 reaches 0 on tick 12, and the pass ends after tick 15, for 3.75 s in all.
        // The Clamp keeps the bar at 1 for the extra ticks.
        while (remainedTime > 0)
        {
            for(int i = 0; i < 5; i++)
            { 
                yield return new WaitForSeconds(0.25f);
                remainedTime = Mathf.Clamp(remainedTime - 0.25f, 0, Mathf.Infinity);
                m_ProgressBar.fillAmount = 1 - (remainedTime / craftData.Result.Recipe.Duration);
            }
        }
        
        // The print event reports the full remaining count once, before any stack is created.
        MonoSingleton<GameEvents>.Instance.CallOnPrint(m_Result.Name, (ulong)m_AmountToCraftRemained);
        while (m_AmountToCraftRemained > 0)
        {
            
            // Stacks are cut at StackSize. For example, with 25 items and a StackSize of 10, the
            // stacks are 10, 10 and 5, and the counter goes 15, 5, -5 before the loop ends.
            var craftedDamage = new SavableItem(m_Result, Mathf.Clamp(m_AmountToCraftRemained, 0, m_Result.StackSize));
            if (craftedDamage.HasProperty("DurabilityOnPrint"))
            {
                var durabilityOnPrint = craftedDamage.GetPropertyValue("DurabilityOnPrint").Float;
                var durability = craftedDamage.GetPropertyValue("Durability").Float;
                // A freshly printed item starts with the current durability taken from its
                // DurabilityOnPrint property, and the changed value is written back with SetValue.
                durability.Current = durabilityOnPrint.Current;
                craftedDamage.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, durability);
            }

            inventory.TryAddItem(craftedDamage);
            m_AmountToCraftRemained -= m_Result.StackSize;
        }

        m_ProgressBar.fillAmount = 0;
        // The panel's PrintingCoroutine reference is cleared before completion is signalled and
        // the element is destroyed.
        printerPanel.PrintingCoroutine = null;
        Complete.Send();
        Destroy(gameObject);
    }
    #endregion
    #region private
    /// <summary>
    /// Enqueue and cancel both use this method over the same stored lists, so whatever was removed
    /// is exactly what gets added back.
    /// </summary>
    private void AddRemoveFromInventory(bool remove)
    {
        var itemDatabase = MonoSingleton<InventoryController>.Instance.Database;

        foreach (Printer3DPanel.ReqSmallItem rq in reqSmallItem)
        {
            itemDatabase.FindItemById(rq.id, out ItemData item);
            if (remove)
                m_FromInventory.RemoveItems(item.Name, rq.amount);
            else
            {
                m_FromInventory.TryAddItem(item.Name, rq.amount);
            }
        }
        // Each index of resourcesReq stands for one raw material: 0 Silicon, 1 Aluminium, 2 Iron,
        // 3 Calcium, and index 4 or higher Uranium. Entries of zero or less are skipped.
        for (int i = 0; i < resourcesReq.Count; i++)
        {
            if (resourcesReq[i] > 0)
            {
                ItemData item;
                if (i == 0)
                    itemDatabase.FindItemByName("Silicon", out item);
                else if (i == 1)
                    itemDatabase.FindItemByName("Aluminium", out item);
                else if (i == 2)
                    itemDatabase.FindItemByName("Iron", out item);
                else if (i == 3)
                    itemDatabase.FindItemByName("Calcium", out item);
                else
                    itemDatabase.FindItemByName("Uranium", out item);



                if (remove)
                    m_FromInventory.RemoveItems(item.Name, resourcesReq[i]);
                else
                {
                    m_FromInventory.TryAddItem(item.Name, resourcesReq[i]);
                }
            }
        }
    }
    #endregion
    #region Overrides

    public override void CancelCrafting()
    {
        // A partial mat-use entry (matuseUsed set, but the result lacks matUseFullItem) cancels
        // the panel and then defers to the base class. Every other entry gets its materials back,
        // and its coroutine is stopped through DataManager.Instance.
        if (matuseUsed && !(m_CraftData.Result.HasProperty("matUseFullItem")))
        {
            printerPanel.CanclePrinting();
            base.CancelCrafting();
        }
        else
        {
            AddRemoveFromInventory(false);

            printerPanel.CanclePrinting();

            if (printingCoroutine != null)
                DataManager.Instance.StopCoroutine(printingCoroutine);

            Cancel.Send(this);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// This uses the same split as CancelCrafting, but without cancelling the panel or stopping a
    /// coroutine.
    /// </summary>
    public override void RemoveFromCraftingList()
    {
        if (matuseUsed && !(m_CraftData.Result.HasProperty("matUseFullItem")))
        {
            base.RemoveFromCraftingList();
        }
        else
        {
            AddRemoveFromInventory(false);

            Cancel.Send(this);
            Destroy(gameObject);
        }
    }
    #endregion
}
