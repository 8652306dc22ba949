using UnityEngine;
using System.Collections.Generic;
using Evlemex.OccupyMars.UI.Notification;
using UltimateSurvival;
using Evlemex.OccupyMars.CircuitBoardController;

/// <summary>
/// Base class for construction levels. Implements the basic mechanisms that are common to all construction levels.
/// </summary>
public class BuildStepByStepBase : MonoBehaviour
{
    /// <summary>
    /// The current step in the construction process.
    /// </summary>
    public BuldingStages m_BuildStage;

    /// <summary>
    /// The maximum completion value of the construction.
    /// </summary>
    protected int completMax;

    /// <summary>
    /// The progress of construction.
    /// </summary>
    protected int progres;

    [SerializeField] protected BoardController boardController;

    /// <summary>
    /// Property to access the progress of the construction.
    /// </summary>
    public int Progres { get => progres; }
    /// <summary>
    /// Property to access the maximum completion value of the construction.
    /// </summary>
    public int CompletMax { get => completMax; }

    /// <summary>
    /// Method to add all required items to the player's inventory.
    /// </summary>
    [ContextMenu("addAllItems")]
    public void addAllToInventory()
    {
        // Parallel lists for the notification: index i of items matches index i of values, and
        // only components with at least one unit added are listed.
        List<ItemData> items = new List<ItemData>();
        List<int> values = new List<int>();
        for (int i = 0; i < m_BuildStage.m_RequiredComponents.Count; i++)
        {
            int addedAmount;
            // addedAmount counts only what reached the main inventory or hotbar. Units dropped on the
            // ground are not included, so the notification can show less than the required amount.
            AddItemToInventory(m_BuildStage.m_RequiredComponents[i].m_Components, m_BuildStage.m_RequiredComponents[i].m_ComonentsAmmount,out addedAmount);
            if (addedAmount > 0)
            {
                items.Add(m_BuildStage.m_RequiredComponents[i].m_Components);
                values.Add(addedAmount);
            }
        }
        MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new GroupMessageItemData(items, values));
    }

    /// <summary>
    /// Method to add an item to the player's inventory.
    /// </summary>
    /// <param name="itemData">The item to add.</param>
    /// <param name="amount">The amount of the item to add.</param>
    /// <param name="overallAmount">The total amount added.</param>
    public void AddItemToInventory(ItemData itemData, int amount, out int overallAmount)
    {
        ItemData itemDataTemp;
        // The item is looked up again by Name, and the property checks below run on the database
        // entry rather than on the reference held by the stage.
        MonoSingleton<InventoryController>.Instance.Database.FindItemByName(itemData.Name, out itemDataTemp);
        // Circuit boards are handled separately.
        if (itemDataTemp.HasProperty("Durability") && itemDataTemp.HasProperty("UseOnWorkbench"))
        {
            // A board is handed back only when no controller is assigned or the controller reports
            // installed. Otherwise nothing is added, nothing is dropped, and zero is reported.
            if((boardController==null) || (boardController.isInstalled))
            {
                
                TryAddCircuitBoard(itemDataTemp, amount, out overallAmount);
            }
            else
            {
                overallAmount = 0;
            }
        }
        else
        {
            TryAddStandardItem( itemDataTemp,  amount, out overallAmount);
        }

    }

    /// <summary>
    /// Method to add a circuit board item to the player's inventory.
    /// </summary>
    /// <param name="itemData">The circuit board item to add.</param>
    /// <param name="amount">The amount of the circuit board item to add.</param>
    /// <param name="overallamount">The total amount added.</param>
    public void TryAddCircuitBoard(ItemData itemData, int amount, out int overallamount)
    {
        // Durability is read once, so every copy handed back in this call gets the same value.
        float Durability = GetBoardDurabilityOrDefault(itemData);

        int tempAmount = 0;
        int tempAmountSecond = 0;
        for (int i = 0; i < amount; i++)
        {
            // Boards are added one at a time, each as a single-unit item carrying its own
            // Durability, so the count of successful adds is exact.
            SavableItem item = CreateSavableBoard(itemData, Durability);
            if (!MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem(item))
            {
                break;
            }
            tempAmount++;
        }
        // Fallback order is main inventory, then hotbar, then the ground at this object's
        // position.
        if (tempAmount<amount) {
            for (int i = 0; i < amount-tempAmount; i++)
            {
                SavableItem item = CreateSavableBoard(itemData, Durability);
                if (!UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.TryAddItem(item))
                {
                    break;
                }
                tempAmountSecond++;
            }

            // Example: amount 5, inventory takes 2, hotbar takes 1, so 2 are dropped and
            // overallamount is 3.
            if (tempAmount + tempAmountSecond < amount)
            {
                for (int i = 0; i < amount - (tempAmount+tempAmountSecond); i++)
                {
                    SavableItem item = CreateSavableBoard(itemData, Durability);
                    MonoSingleton<InventoryController>.Instance.DropItemInWorldOriginalSavable(transform.position, ref item);
                }
            }
        
        
        }
        // Boards dropped in the world are not counted.
        overallamount = tempAmount + tempAmountSecond;
    }

    /// <summary>
    /// Builds one board with the given durability. The property value is read, changed, then
    /// written back with SetValue so the item holds the new value.
    /// </summary>
    protected SavableItem CreateSavableBoard(ItemData itemData, float durability) {
        SavableItem item = new SavableItem(itemData, 1, null);
        ItemProperty.Float prop = item.GetPropertyValue("Durability").Float;
        prop.Current = durability;
        item.GetPropertyValue("Durability").SetValue(ItemProperty.Type.Float, prop);
        return item;
    }

    /// <summary>
    /// Durability from the board controller, or the item's own default when no controller is assigned.
    /// </summary>
    private float GetBoardDurabilityOrDefault(ItemData itemData)
    {
        if (boardController != null)
            return boardController.GetBoardDurability(itemData);
        return new SavableItem(itemData, 1, null).GetPropertyValue("Durability").Float.Current;
    }

    /// <summary>
    /// Method to add a standard item to the player's inventory.
    /// </summary>
    /// <param name="itemData">The item to add.</param>
    /// <param name="amount">The amount of the item to add.</param>
    /// <param name="overallamount">The total amount added.</param>
    protected void TryAddStandardItem(ItemData itemData, int amount, out int overallamount)
    {
       int tempAmount = 0;
       int tempAmount2;
        // tempAmount2 is how many units the main inventory accepted. tempAmount stays 0 when the
        // hotbar is never tried.
        MonoSingleton<InventoryController>.Instance.mainInventory.TryAddItem(itemData, amount,out tempAmount2);
        if (tempAmount2 < amount)
        {
            UltimateSurvivalMod.GameControllerSecond.hotbar.m_HotbarContainer.TryAddItem(itemData, amount - tempAmount2, out tempAmount);
            if (tempAmount2 + tempAmount < amount)
            {
                // Only the remainder that fit in neither container is dropped on the ground.
                MonoSingleton<InventoryController>.Instance.dropItemInWorld(transform.position, itemData, amount - (tempAmount2 + tempAmount));
            }
        }
        // Example: amount 10, inventory takes 6, hotbar takes 3, so 1 is dropped and the result is
        // 9.
        overallamount = tempAmount2 + tempAmount;
    }

    /// <summary>
    /// Method to drop all required items into the world.
    /// </summary>
    public void dropAllItems()
    {
        // Drops the full required amount of every component, with no percentage applied.
        for (int i = 0; i < m_BuildStage.m_RequiredComponents.Count; i++)
        {
            DropItemInWorld(m_BuildStage.m_RequiredComponents[i].m_Components, m_BuildStage.m_RequiredComponents[i].m_ComonentsAmmount);
        }
    }

    /// <summary>
    /// Method to drop an item into the world.
    /// </summary>
    /// <param name="itemData">The item to drop.</param>
    /// <param name="amount">The amount of the item to drop.</param>
    protected void DropItemInWorld(ItemData itemData,int amount)
    {
        ItemData itemDataTemp;
        MonoSingleton<InventoryController>.Instance.Database.FindItemByName(itemData.Name, out itemDataTemp);
        // Circuit boards are handled separately.
        if (itemDataTemp.HasProperty("Durability") && itemDataTemp.HasProperty("UseOnWorkbench"))
        {
            // Same rule as AddItemToInventory: with a controller assigned but not installed,
            // boards are not dropped at all.
            if((boardController==null) || (boardController.isInstalled))
            {
                float Durability = GetBoardDurabilityOrDefault(itemData);
                for (int j = 0; j < amount; j++)
                {
                    SavableItem item = CreateSavableBoard(itemData, Durability);

                    MonoSingleton<InventoryController>.Instance.DropItemInWorldOriginalSavable(transform.position, ref item);
                }

            }
        }
        else
        {
            MonoSingleton<InventoryController>.Instance.dropItemInWorld(transform.position, itemData, amount);
        }
    }
    /// <summary>
    /// Appends one entry per required component, in the same order, so callers can index the list
    /// by i. The fractional part of each amount is carried into the next component instead of being
    /// lost per component. Example: procentage 0.5 and required [3, 3] give 1.5 → 1 (carry 0.5),
    /// then 1.5 + 0.5 → 2. Any carry left after the last component is dropped.
    /// </summary>
    public void addProcentageSub(float procentage, List<BuildingRequiredComponents> returning)
    {

        float procentageFromPrevious = 0.0f;
        for (int i = 0; i < m_BuildStage.m_RequiredComponents.Count; i++)
        {
            float ammount = m_BuildStage.m_RequiredComponents[i].m_ComonentsAmmount * procentage + procentageFromPrevious;
            procentageFromPrevious = ammount - (int)ammount;
            BuildingRequiredComponents temp = new BuildingRequiredComponents(m_BuildStage.m_RequiredComponents[i].m_Components, (int)ammount);
            returning.Add(temp);

        }


    }

    /// <summary>
    /// Takes the combined share first, then splits that whole number between returning and discard
    /// in the ratio procentageDiscard / (procentage + procentageDiscard). Each split keeps its own
    /// fractional carry. Example: required 10, procentage 0.3, procentageDiscard 0.2 give whole 5,
    /// discard 5 × 0.4 = 2, returning 3.
    /// </summary>
    public void addProcentageSub(float procentage, List<BuildingRequiredComponents> returning, float procentageDiscard, List<BuildingRequiredComponents> returningDiscard)
    {
        float procentageFromPrevious = 0.0f;
        float discardFromprevious = 0.0f;
        float wholeProcentage = procentage + procentageDiscard;
        float discardProcentage = (procentageDiscard / wholeProcentage);
        for (int i = 0; i < m_BuildStage.m_RequiredComponents.Count; i++)
        {
            float ammount = m_BuildStage.m_RequiredComponents[i].m_ComonentsAmmount * wholeProcentage + procentageFromPrevious;
            procentageFromPrevious = ammount - (int)ammount;

            float discardItems = ((int)ammount) * discardProcentage + discardFromprevious;

            discardFromprevious = discardItems - (int)discardItems;
            BuildingRequiredComponents temp = new BuildingRequiredComponents(m_BuildStage.m_RequiredComponents[i].m_Components, (int)ammount - (int)discardItems);
            returning.Add(temp);
            BuildingRequiredComponents tempRt = new BuildingRequiredComponents(m_BuildStage.m_RequiredComponents[i].m_Components, (int)discardItems);
            returningDiscard.Add(tempRt);

        }

    }

    /// <summary>
    /// Method to add a percentage of the required items to the player's inventory.
    /// </summary>
    /// <param name="procentage">The percentage to add.</param>
    /// <returns>The list of added components.</returns>
    public List<BuildingRequiredComponents> addProcentageToInventory(float procentage)
    {
        // The player receives the required amount minus the computed share, and the share itself
        // is returned to the caller. Example: required 10, procentage 0.3 give a share of 3, and 7
        // are handed to the player.
        List<BuildingRequiredComponents> returning = new List<BuildingRequiredComponents>();
        addProcentageSub(procentage, returning);
        List<ItemData> itemData = new List<ItemData>();
        List<int> amount = new List<int>(); 
        for (int i = 0; i < m_BuildStage.m_RequiredComponents.Count; i++)
        {
            int value = m_BuildStage.m_RequiredComponents[i].m_ComonentsAmmount - returning[i].m_ComonentsAmmount;
            int valueNext = 0;
            // Components whose share covers the whole required amount are skipped and left out of
            // the notification.
            if (value > 0)
            {
                int addedAmount;
                AddItemToInventory(m_BuildStage.m_RequiredComponents[i].m_Components, value, out addedAmount);
                itemData.Add(m_BuildStage.m_RequiredComponents[i].m_Components);
                amount.Add(addedAmount + valueNext);
            }
        }
        MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new GroupMessageItemData(itemData, amount));
        return returning;
    }

    /// <summary>
    /// Method to add a percentage of the required items to the player's inventory.
    /// </summary>
    /// <param name="procentage">The percentage to add.</param>
    /// <param name="procentageDiscard">The percentage to discard.</param>
    /// <returns>The list of added components.</returns>
    public List<BuildingRequiredComponents> addProcentageToInventory(float procentage, float procentageDiscard)
    {
        List<BuildingRequiredComponents> returning = new List<BuildingRequiredComponents>();
        List<BuildingRequiredComponents> discard = new List<BuildingRequiredComponents>();
        // The player receives required − returning − discard. The discard entries are neither
        // handed out nor dropped. Example: required 10 with 0.3 and 0.2 hands out 5.
        addProcentageSub(procentage, returning, procentageDiscard, discard);
        List<ItemData> itemData = new List<ItemData>();
        List<int> amount = new List<int>();
        for (int i = 0; i < m_BuildStage.m_RequiredComponents.Count; i++)
        {
            int value = m_BuildStage.m_RequiredComponents[i].m_ComonentsAmmount - returning[i].m_ComonentsAmmount - discard[i].m_ComonentsAmmount;
            int valueNext = 0;
            if (value > 0)
            {
                int addedAmount;
                AddItemToInventory(m_BuildStage.m_RequiredComponents[i].m_Components, value, out addedAmount);
                itemData.Add(m_BuildStage.m_RequiredComponents[i].m_Components);
                amount.Add(addedAmount + valueNext);
            }
        }
        MonoSingleton<NotificationController>.Instance.PushConsoleMessage(new GroupMessageItemData(itemData, amount));
        return returning;
    }

    /// <summary>
    /// Method to drop a percentage of the required items into the world.
    /// </summary>
    /// <param name="procentage">The percentage to drop.</param>
    /// <returns>The list of dropped components.</returns>
    public List<BuildingRequiredComponents> dropProcentageItems(float procentage)
    {
        // Same split as addProcentageToInventory, but the complement is dropped on the ground at
        // this object's position instead of going to the inventory.
        List<BuildingRequiredComponents> returning = new List<BuildingRequiredComponents>();
        addProcentageSub(procentage, returning);
        for (int i = 0; i < m_BuildStage.m_RequiredComponents.Count; i++)
        {
            int value = m_BuildStage.m_RequiredComponents[i].m_ComonentsAmmount - returning[i].m_ComonentsAmmount;
            if (value > 0)
            {
                DropItemInWorld(m_BuildStage.m_RequiredComponents[i].m_Components, value);
            }
        }
        return returning;

    }

    /// <summary>
    /// Method to drop a percentage of the required items into the world.
    /// </summary>
    /// <param name="procentage">The percentage to drop.</param>
    /// <param name="procentageDiscard">The percentage to discard.</param>
    /// <returns>The list of dropped components.</returns>
    public List<BuildingRequiredComponents> dropProcentageItems(float procentage, float procentageDiscard)
    {
        // Discarded units are subtracted as well, so only required − returning − discard is
        // dropped.
        List<BuildingRequiredComponents> returning = new List<BuildingRequiredComponents>();
        List<BuildingRequiredComponents> discard = new List<BuildingRequiredComponents>();
        addProcentageSub(procentage, returning, procentageDiscard, discard);
        for (int i = 0; i < m_BuildStage.m_RequiredComponents.Count; i++)
        {
            int value = m_BuildStage.m_RequiredComponents[i].m_ComonentsAmmount - returning[i].m_ComonentsAmmount - discard[i].m_ComonentsAmmount;
            if (value > 0)
            {
                DropItemInWorld(m_BuildStage.m_RequiredComponents[i].m_Components, value);
            }
        }
        return returning;
    }

    /// <summary>
    /// Method to remove components from the inventory based on state efficiency.
    /// </summary>
    /// <param name="Efectivity">The efficiency of the component.</param>
    public virtual void RemoveComponent(float Efectivity)
    {
    }

    /// <summary>
    /// Method to display the list of components.
    /// </summary>
    public virtual void DisplayComponenetList()
    {

    }

    /// <summary>
    /// Method to set the current step to the maximum.
    /// </summary>
    public virtual void setToMax()
    {

    }

    /// <summary>
    /// Method to reset the state.
    /// </summary>
    public virtual void Reset()
    {
    }
}
