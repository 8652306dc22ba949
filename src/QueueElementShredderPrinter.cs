/*
 * A printer queue element for a shredder whose trailer animation is driven by a TrailerChanger in
 * a parent object. The wait-then-tick flow is the same as in the base class, with these additions.
 * It calls BeforePrinting and waits for isReadyToPrint. It passes the progress to Pirnting after
 * each 1.25 s block. After delivery it waits for isOpenDoors to clear before completing. A result
 * that carries matUseFullItem is not added to the inventory. Instead it is registered by name as a
 * new semi-trailer on the shredder's printer panel. Cancelling stops the trailer first and then
 * returns materials through the base class.
 */
using System.Collections;
using UltimateSurvival;
using UltimateSurvival.GUISystem;
using UnityEngine;

public class QueueElementShredderPrinter : QueueElementCustomDevice
{
    /// <summary>
    /// This is found lazily in the parent objects at initialisation and kept for the element's
    /// lifetime.
    /// </summary>
    protected TrailerChanger trailerChanger;

    public override void InitializeFromTo(CraftData craftData, ItemContainer fromInventory, ItemContainer toInventory, bool remove, System.Collections.Generic.List<Printer3DPanel.ReqSmallItem> reqSmallItem = null, System.Collections.Generic.List<int> resourcesReq = null, bool matuseUsed = false)
    {
        // The lookup runs before the initialisation guard, so even a repeated call fills in the
        // reference.
        if(trailerChanger == null)
        {
            trailerChanger = GetComponentInParent<TrailerChanger>();
        }

        if (m_Initialized) return;
        base.InitializeFromTo(craftData, fromInventory, toInventory, remove, reqSmallItem, resourcesReq, matuseUsed);
    }

    public override IEnumerator C_Update(CraftData craftData, ItemContainer inventory)
    {
        if (!printerPanel.HasEmptyOrMatchingFromPrinterSlots(craftData.Result, craftData.Amount))
            printerPanel.PrinterInventoryFull(true);

        while (!printerPanel.HasPower() || !printerPanel.HasEmptyOrMatchingFromPrinterSlots(craftData.Result, craftData.Amount))
            yield return new WaitForSeconds(2);

        printerPanel.PrinterInventoryFull(false);
        // The power and space wait is done before the trailer is prepared, so BeforePrinting runs
        // only when printing can really go ahead.
        trailerChanger.BeforePrinting();

        float remainedTime = craftData.Result.Recipe.Duration;

        // This is polled once per frame. The countdown does not begin until the trailer reports it
        // is ready.
        while (!trailerChanger.isReadyToPrint)
            yield return null;

        while (remainedTime > 0)
        {
            // In tutorial skip mode the remaining time drops to 0.25 at each pass, so the first
            // tick ends the job, about 1.25 s in all.
            if (TutorialHelper.SkipCraftTime)
                remainedTime = 0.25f;

            for (int i = 0; i < 5; i++)
            {
                yield return new WaitForSeconds(0.25f);
                remainedTime = Mathf.Clamp(remainedTime - 0.25f, 0, Mathf.Infinity);
                m_ProgressBar.fillAmount = 1 - (remainedTime / craftData.Result.Recipe.Duration);
            }
            // The trailer gets the bar's fill once per 1.25 s block, not once per tick.
            trailerChanger.Pirnting(m_ProgressBar.fillAmount);
        }

        if (m_Result.HasProperty("matUseFullItem")) //czy to jest naczepa na niej jesli tak musze dodac do odpowiednich trailerkow.
        {
            // The count is always 1 here, because the inspector queues each full mat-use item as
            // its own element with Amount 1.
            MonoSingleton<GameEvents>.Instance.CallOnPrint(m_Result.Name, 1);

            // A name that matches none of these cases adds no trailer. The print event has already
            // been sent.
            switch (m_Result.Name)
            {
                case "SemiTTank":
                    trailerChanger._shredder.shredderPrinterPanel.addNewSemiTrailer(Trailer.SemiTruckType.Tank);
                    break;
                case "SemiTTank3In1":
                    trailerChanger._shredder.shredderPrinterPanel.addNewSemiTrailer(Trailer.SemiTruckType.Tank3in1);
                    break;
                case "SemiTTipper":
                    trailerChanger._shredder.shredderPrinterPanel.addNewSemiTrailer(Trailer.SemiTruckType.Tipper);
                    break;
                case "SemiTContainer":
                    trailerChanger._shredder.shredderPrinterPanel.addNewSemiTrailer(Trailer.SemiTruckType.Container);
                    break;
            }
        }
        else
        {
            MonoSingleton<GameEvents>.Instance.CallOnPrint(m_Result.Name, (ulong)m_AmountToCraftRemained);
            while (m_AmountToCraftRemained > 0)
            {

                var craftedDamage = new SavableItem(m_Result, Mathf.Clamp(m_AmountToCraftRemained, 0, m_Result.StackSize));
                if (craftedDamage.HasProperty("DurabilityOnPrint"))
                {
                    var durabilityOnPrint = craftedDamage.GetPropertyValue("DurabilityOnPrint").Float;
                    var durability = craftedDamage.GetPropertyValue("Durability").Float;
                    durability.Current = durabilityOnPrint.Current;
                    craftedDamage.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, durability);
                }

                inventory.TryAddItem(craftedDamage);
                m_AmountToCraftRemained -= m_Result.StackSize;
            }
        }


        // Completion is held back, one frame at a time, until the trailer doors have closed.
        while (trailerChanger.isOpenDoors)
            yield return null;

        m_ProgressBar.fillAmount = 0;
        Complete.Send();
        Destroy(gameObject);
    }

    public override void CancelCrafting()
    {
        // The trailer is cancelled before the base class returns the materials and destroys the
        // element.
        trailerChanger.CanclePrinting();
        base.CancelCrafting();
    }
}
