/*
 * Fills one ingredient row of a printer recipe inspector and, while doing so, books that
 * ingredient's demand into ledgers kept on a shared Printer3DPanel. The string overload only shows
 * text. The ItemData overload branches on the item's category: printed assemblies are checked part
 * by part, small printed parts are checked against stock plus what raw resources could still
 * print, and raw resources add straight to the panel's five resource totals. The reservation list
 * and resource totals persist on the panel across calls, so each row sees stock already claimed by
 * rows set before it, and the order in which rows are set changes what they show. setSub does the
 * raw-resource booking for any shortfall.
 */
using UltimateSurvival;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UltimateSurvival.GUISystem;

public class RequiredItemRowShredderPrinter : RequiredItemRow
{
    /// <summary>
    /// Shown only for ItemData rows; the string overload always hides it.
    /// </summary>
    [SerializeField] public Image m_icon;
    /// <summary>
    /// Separator between the have and total labels; visible only when the row has content.
    /// </summary>
    [SerializeField] public GameObject m_slash;

    /// <summary>
    /// Found on the first non-null ItemData Set by climbing the hierarchy, then cached; its lists
    /// and arrays are the shared ledgers every row writes to.
    /// </summary>
    private Printer3DPanel printerPanel;
    /// <summary>
    /// Text-only variant: a null or empty type blanks all three labels and hides the slash, and the
    /// have colour is then left as it was.
    /// </summary>
    public override void Set(int amount, string type, int total, int have)
    {
        bool isValid = !string.IsNullOrEmpty(type);
        m_Type.text = isValid ? type : "";
        m_Total.text = isValid ? total.ToString() : "";
        m_Have.text = isValid ? have.ToString() : "";
        m_icon.gameObject.SetActive(false);

        if (isValid)
            m_Have.color = have >= total ? m_HaveEnoughColor : m_DontHaveEnoughColor;
        m_slash.SetActive(isValid);
    }

    /// <summary>
    /// A null itemData blanks the row. Otherwise the have label is filled in one of three ways by
    /// category, and the panel's reservations and resource totals grow as a side effect, so setting
    /// the same row twice books its demand twice.
    /// </summary>
    public override void Set(int amount, ItemData itemData, int total, int have)
    {
        bool isValid = true;
        if(itemData is null)
        {
            isValid = false;
        }

        // A TranslationName of 0 is shown as an empty name instead of being looked up.
        m_Type.text = isValid ? itemData.TranslationName == 0 ? "" : Language.Get(itemData.TranslationName) : "";
        m_Total.text = isValid ? total.ToString() : "";

        if (isValid)
        {
            // Running minimum of extra units that raw resources could print; int.MaxValue means
            // nothing has limited it yet.
            int canCraft = int.MaxValue;
            m_slash.SetActive(true);
            m_icon.gameObject.SetActive(true);
            m_icon.sprite = itemData.Icon;

            if (printerPanel == null)
            {
                // Four fixed parent steps are taken before searching upward, so the row must sit
                // at that depth under a RecipeInspectorCustomCanvas or this line throws.
                printerPanel = this.transform.parent.parent.parent.parent.GetComponentInParent<RecipeInspectorCustomCanvas>().PrinterPanel;
            }

            // Assembly: each part in its recipe limits how many assemblies count as buildable, and
            // canCraftSmall ends as the minimum over parts. Example: total 2 with a part needing 3
            // each asks for 6; with have 4 and no reservation, 4 are reserved and the shortfall is
            // booked as raw resources; if raw stock covers 1 more, tempHave is 5, capped at 6, and
            // 5 / 3 gives 1, shown in the not-enough colour.
            if (itemData.Category == "Big3DPrinter" || itemData.Category == "BuildingProp")
            {
                int canCraftSmall = int.MaxValue;
                foreach (var item in itemData.Recipe.RequiredItems)
                {
                    // Reset per part so one part's raw limit does not carry into the next.
                    canCraft = int.MaxValue;
                    ItemData itemData2;

                    // The part's own ItemData supplies its id for the reservation lookup and its
                    // recipe for the raw-resource fallback.
                    InventoryController.Instance.Database.FindItemByName(item.Name, out itemData2);

                    Printer3DPanel.ReqSmallItem tempReqSmall = null;
                    // Linear search for a reservation of this part made earlier by another row or
                    // part.
                    foreach (var c in printerPanel.tempReqSmallItem)
                    {
                        if (c.id == itemData2.Id)
                        {
                            tempReqSmall = c;
                            break;
                        }
                    }
                    if (tempReqSmall != null)
                    {
                        // The whole demand fits in unreserved stock, so it is reserved and this
                        // part does not limit the count below total.
                        if(total * item.Amount + tempReqSmall.amount <= have)
                        {
                            if(total < canCraftSmall) { canCraftSmall = total; }
                            tempReqSmall.amount += total * item.Amount;
                        }
                        else
                        {
                            // setting up addition have after craft
                            int freeHave = have - tempReqSmall.amount;
                            // Whatever stock is still free is reserved in full, raising the
                            // reservation to have; a free count of zero or less reserves nothing.
                            if (have - tempReqSmall.amount > 0)
                            {
                                tempReqSmall.amount += have- tempReqSmall.amount;
                            }
                            // Each raw ingredient of the part maps to a panel resource slot, 0
                            // Silicon through 4 Uranium; any other name leaves canCraftSub at 0,
                            // which forces canCraft to 0.
                            foreach (var subItem in itemData2.Recipe.RequiredItems)
                            {
                                int canCraftSub = 0;
                                if (subItem.Name == "Silicon")
                                {
                                    setSub(ref canCraftSub, printerPanel, total * item.Amount, ref have, tempReqSmall, subItem, 0, freeHave);
                                }
                                else if (subItem.Name == "Aluminium")
                                {
                                    setSub(ref canCraftSub, printerPanel, total * item.Amount, ref have, tempReqSmall, subItem, 1, freeHave);
                                }
                                else if (subItem.Name == "Iron")
                                {
                                    setSub(ref canCraftSub, printerPanel, total * item.Amount, ref have, tempReqSmall, subItem, 2, freeHave);
                                }
                                else if (subItem.Name == "Calcium")
                                {
                                    setSub(ref canCraftSub, printerPanel, total * item.Amount, ref have, tempReqSmall, subItem, 3, freeHave);
                                }
                                else if (subItem.Name == "Uranium")
                                {
                                    setSub(ref canCraftSub, printerPanel, total * item.Amount, ref have, tempReqSmall, subItem, 4, freeHave);
                                }
                                // canCraft keeps the smallest count across the part's raw
                                // ingredients, which is how many extra parts raw stock could
                                // print.
                                if (canCraftSub < canCraft)
                                {
                                    canCraft = canCraftSub;
                                }
                            }

                            // Free stock plus printable extra, capped at the demand, divided by
                            // the per-assembly amount gives the whole assemblies this part
                            // supports; integer division drops any remainder.
                            int tempHave = freeHave;
                            if (canCraft > 0)
                            {
                                tempHave += canCraft;
                            }
                            if (tempHave > total * item.Amount)
                            {
                                tempHave = total * item.Amount;
                            }
                            if (tempHave / item.Amount < canCraftSmall)
                            {
                                canCraftSmall = tempHave / item.Amount;
                            }
                        }
                    }
                    else
                    {
                        // No reservation yet: same steps as above, except that all of have counts
                        // as free stock.
                        if (total * item.Amount <= have)
                        {
                            if(total < canCraftSmall) { canCraftSmall = total; }
                            tempReqSmall = new Printer3DPanel.ReqSmallItem();
                            tempReqSmall.id = itemData2.Id;
                            tempReqSmall.amount = total * item.Amount;
                            printerPanel.tempReqSmallItem.Add(tempReqSmall);
                        }
                        else
                        {
                            // setting up addition have after craft
                            if (have > 0)
                            {
                                // A reservation is created only when some stock exists; otherwise
                                // tempReqSmall stays null, which setSub does not read.
                                tempReqSmall = new Printer3DPanel.ReqSmallItem();
                                tempReqSmall.id = itemData2.Id;
                                tempReqSmall.amount = have;
                                printerPanel.tempReqSmallItem.Add(tempReqSmall);
                            }
                            // The shortfall is booked with have passed as the amount already
                            // covered.
                            foreach (var subItem in itemData2.Recipe.RequiredItems)
                            {
                                int canCraftSub = 0;
                                if (subItem.Name == "Silicon")
                                {
                                    setSub(ref canCraftSub, printerPanel, total * item.Amount, ref have, tempReqSmall, subItem, 0, have);
                                }
                                else if (subItem.Name == "Aluminium")
                                {
                                    setSub(ref canCraftSub, printerPanel, total * item.Amount, ref have, tempReqSmall, subItem, 1, have);
                                }
                                else if (subItem.Name == "Iron")
                                {
                                    setSub(ref canCraftSub, printerPanel, total * item.Amount, ref have, tempReqSmall, subItem, 2, have);
                                }
                                else if (subItem.Name == "Calcium")
                                {
                                    setSub(ref canCraftSub, printerPanel, total * item.Amount, ref have, tempReqSmall, subItem, 3, have);
                                }
                                else if (subItem.Name == "Uranium")
                                {
                                    setSub(ref canCraftSub, printerPanel, total * item.Amount, ref have, tempReqSmall, subItem, 4, have);
                                }
                                if (canCraftSub < canCraft)
                                {
                                    canCraft = canCraftSub;
                                }
                            }

                            int tempHave = have;
                            if (canCraft > 0)
                            {
                                tempHave += canCraft;
                            }
                            if (tempHave > total * item.Amount)
                            {
                                tempHave = total * item.Amount;
                            }
                            if (tempHave / item.Amount < canCraftSmall)
                            {
                                canCraftSmall = tempHave / item.Amount;
                            }
                        }
                    }
                }

                // The label shows buildable assemblies, not the stock of the item itself.
                m_Have.text = canCraftSmall.ToString();
                m_Have.color = canCraftSmall >= total ? m_HaveEnoughColor : m_DontHaveEnoughColor;
            }
            else if(itemData.Category == "Small3DPrinter")
            {
                // Small printed part: its own reservation decides how much of have is still free
                // for this row.
                Printer3DPanel.ReqSmallItem tempReqSmall = null;
                foreach (var item in printerPanel.tempReqSmallItem)
                {
                    if(item.id == itemData.Id)
                    {
                        tempReqSmall = item;
                        break;
                    }
                }

                if (tempReqSmall != null)
                {
                    // The demand fits in unreserved stock: the label shows free stock as it was
                    // before this row, then the reservation grows by total.
                    if (total + tempReqSmall.amount <= have)
                    {
                        m_Have.text = (have - tempReqSmall.amount).ToString();
                        m_Have.color = m_HaveEnoughColor;
                        tempReqSmall.amount += total;
                        return;
                    }
                    else
                    {
                        // setting up addition have after craft
                        int freeHave = have - tempReqSmall.amount;
                        // Remaining free stock is reserved in full, and the label then shows free
                        // stock plus what raw resources could print, capped at total. Example:
                        // have 3, reserved 2 and total 4 give free 1; if raw stock covers 2 more,
                        // 3 is shown in the not-enough colour.
                        if (have - tempReqSmall.amount > 0)
                        {
                            tempReqSmall.amount += have - tempReqSmall.amount;
                        }
                        // canCraft still starts from the int.MaxValue set above, because this
                        // branch runs only once.
                        foreach (var subItem in itemData.Recipe.RequiredItems)
                        {
                            int canCraftSub = 0;
                            if (subItem.Name == "Silicon")
                            {
                                setSub(ref canCraftSub, printerPanel, total, ref have, tempReqSmall, subItem, 0, freeHave);
                            }
                            else if (subItem.Name == "Aluminium")
                            {
                                setSub(ref canCraftSub, printerPanel, total, ref have, tempReqSmall, subItem, 1, freeHave);
                            }
                            else if (subItem.Name == "Iron")
                            {
                                setSub(ref canCraftSub, printerPanel, total, ref have, tempReqSmall, subItem, 2, freeHave);
                            }
                            else if (subItem.Name == "Calcium")
                            {
                                setSub(ref canCraftSub, printerPanel, total, ref have, tempReqSmall, subItem, 3, freeHave);
                            }
                            else if (subItem.Name == "Uranium")
                            {
                                setSub(ref canCraftSub, printerPanel, total, ref have, tempReqSmall, subItem, 4, freeHave);
                            }
                            if (canCraftSub < canCraft)
                            {
                                canCraft = canCraftSub;
                            }
                        }

                        int tempHave = freeHave;
                        if (canCraft > 0)
                        {
                            tempHave += canCraft;
                        }
                        if (tempHave > total)
                        {
                            tempHave = total;
                        }

                        m_Have.text = tempHave.ToString();
                        m_Have.color = tempHave >= total ? m_HaveEnoughColor : m_DontHaveEnoughColor;
                        return;
                    }
                }
                else
                {
                    // First sight of this part with enough stock: the full have is shown and total
                    // is reserved.
                    if (total <= have)
                    {
                        m_Have.text = have.ToString();
                        m_Have.color = m_HaveEnoughColor;
                        tempReqSmall = new Printer3DPanel.ReqSmallItem();
                        tempReqSmall.id = itemData.Id;
                        tempReqSmall.amount = total;
                        printerPanel.tempReqSmallItem.Add(tempReqSmall);
                        return;
                    }
                    else
                    {
                        // setting up addition have after craft
                        if (have > 0)
                        {
                            // Not enough stock: whatever exists is reserved, the shortfall is
                            // booked as raw resources, and the label shows have plus the printable
                            // extra, capped at total.
                            tempReqSmall = new Printer3DPanel.ReqSmallItem();
                            tempReqSmall.id = itemData.Id;
                            tempReqSmall.amount = have;
                            printerPanel.tempReqSmallItem.Add(tempReqSmall);
                        }
                        foreach (var subItem in itemData.Recipe.RequiredItems)
                        {
                            int canCraftSub = 0;
                            if (subItem.Name == "Silicon")
                            {
                                setSub(ref canCraftSub, printerPanel, total, ref have, tempReqSmall, subItem, 0, have);
                            }
                            else if (subItem.Name == "Aluminium")
                            {
                                setSub(ref canCraftSub, printerPanel, total, ref have, tempReqSmall, subItem, 1, have);
                            }
                            else if (subItem.Name == "Iron")
                            {
                                setSub(ref canCraftSub, printerPanel, total, ref have, tempReqSmall, subItem, 2, have);
                            }
                            else if (subItem.Name == "Calcium")
                            {
                                setSub(ref canCraftSub, printerPanel, total, ref have, tempReqSmall, subItem, 3, have);
                            }
                            else if (subItem.Name == "Uranium")
                            {
                                setSub(ref canCraftSub, printerPanel, total, ref have, tempReqSmall, subItem, 4, have);
                            }
                            if (canCraftSub < canCraft)
                            {
                                canCraft = canCraftSub;
                            }
                        }

                        int tempHave = have;
                        if (canCraft > 0)
                        {
                            tempHave += canCraft;
                        }
                        if (tempHave > total)
                        {
                            tempHave = total;
                        }

                        m_Have.text = tempHave.ToString();
                        m_Have.color = tempHave >= total ? m_HaveEnoughColor : m_DontHaveEnoughColor;
                        return;
                    }

                }

            }
            else
            {
                // Raw resource row: slots 0 to 4 in the panel arrays belong to these five names,
                // and both the numeric total and its label grow by total. The label must parse as
                // an integer, or int.Parse throws. Any other name leaves m_Have and the panel
                // unchanged.
                if (itemData.Name == "Silicon")
                {
                    m_Have.text = have.ToString();
                    m_Have.color = have >= total ? m_HaveEnoughColor : m_DontHaveEnoughColor;
                    printerPanel.tempResourcesReq[0] += total;
                    printerPanel.resourcesReq[0].text = (int.Parse(printerPanel.resourcesReq[0].text) + total).ToString();
                } else if (itemData.Name == "Aluminium")
                {
                    m_Have.text = have.ToString();
                    m_Have.color = have >= total ? m_HaveEnoughColor : m_DontHaveEnoughColor;
                    printerPanel.tempResourcesReq[1] += total;
                    printerPanel.resourcesReq[1].text = (int.Parse(printerPanel.resourcesReq[1].text) + total).ToString();
                }
                else if (itemData.Name == "Iron")
                {
                    m_Have.text = have.ToString();
                    m_Have.color = have >= total ? m_HaveEnoughColor : m_DontHaveEnoughColor;
                    printerPanel.tempResourcesReq[2] += total;
                    printerPanel.resourcesReq[2].text = (int.Parse(printerPanel.resourcesReq[2].text) + total).ToString();
                }
                else if (itemData.Name == "Calcium")
                {
                    m_Have.text = have.ToString();
                    m_Have.color = have >= total ? m_HaveEnoughColor : m_DontHaveEnoughColor;
                    printerPanel.tempResourcesReq[3] += total;
                    printerPanel.resourcesReq[3].text = (int.Parse(printerPanel.resourcesReq[3].text) + total).ToString();
                }
                else if (itemData.Name == "Uranium")
                {
                    m_Have.text = have.ToString();
                    m_Have.color =  have >= total ? m_HaveEnoughColor : m_DontHaveEnoughColor;
                    printerPanel.tempResourcesReq[4] += total;
                    printerPanel.resourcesReq[4].text = (int.Parse(printerPanel.resourcesReq[4].text) + total).ToString();
                }

                
            }
        }
        else
        {
            
            // Null item: the type and total labels were already blanked above, so only the have
            // label, slash and icon remain to clear.
            m_slash.SetActive(false);
            m_icon.gameObject.SetActive(false);
            
            m_Have.text = "";
        }
    }

    /// <summary>
    /// Books raw resources for a shortfall of an intermediate part. The resource index selects the
    /// panel slot, and parameter is the part of total already covered from stock. Callers use
    /// additionalHave, the number of extra units this resource alone could print, as one bound on
    /// how many parts the raw stock can print.
    /// </summary>
    public void setSub(ref int additionalHave, Printer3DPanel shrederPrinterPanel, int total, ref int have, Printer3DPanel.ReqSmallItem tempReqSmall, RequiredItem item, int index, int parameter)
    {
        
        // This is computed before the booking below, so it reflects stock before this call's
        // demand. Integer division truncates, and it goes negative when more is booked than owned,
        // which callers treat as no extra. Example: owned 10, booked 4, Amount 2 gives 3.
        additionalHave = (int.Parse(shrederPrinterPanel.resourcesOwn[index].text) - shrederPrinterPanel.tempResourcesReq[index])/ item.Amount;
         
        // Continuing the example, total 5 and parameter 1 add 8, making the booking 12; the label
        // is raised by the same amount.
        shrederPrinterPanel.tempResourcesReq[index] += (total - parameter) * item.Amount;
        shrederPrinterPanel.resourcesReq[index].text = (int.Parse(shrederPrinterPanel.resourcesReq[index].text) + (total - parameter) * item.Amount).ToString();
    }
}
