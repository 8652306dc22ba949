/*
 * Snapshots and restores the player's inventories and the pickup objects of an escape sequence.
 * SaveItemsOnEscapeStart empties every inventory, grants one oxygen bottle, suit battery, water
 * bottle and broken helmet, waits a real-time second, copies the player and recipe inventories,
 * and calls RestartItems. RestartItems destroys pickups spawned since then and earlier clones,
 * re-creates the pickable templates under the holder, and rolls inventories back to the copy. The
 * checkpoint methods overwrite or restore that same copy, so the latest save of either kind wins.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

public class DestroyedBaseQuestItemRestart : MonoBehaviour
{
    /// <summary>
    /// Templates only: they are cloned on each restart, and the clones are tracked in
    /// pickablesSaved so the next restart can destroy them.
    /// </summary>
    [SerializeField] private List<GameObject> pickables = new List<GameObject>();
    List<GameObject> pickablesSaved = new List<GameObject>();
    /// <summary>
    /// Filled by the onItemSpawn handler once SaveItemsOnEscapeStart has subscribed, and emptied on
    /// each restart.
    /// </summary>
    List<ItemPickup> spawnedItems = new List<ItemPickup>();
    List<string> recipeInventoryCopy = new List<string>();
    Dictionary<InventoryController.PlayerInventoryType, List<SavableItem>> inventoryCopy =
        new Dictionary<InventoryController.PlayerInventoryType, List<SavableItem>>();
    [SerializeField] private GameObject pickableHolder;

    public void RestartItems()
    {
        for (int i = spawnedItems.Count - 1; i >= 0; i--)
        {
            if (spawnedItems[i] != null)
            {
                // When a pickup names a separate object to destroy after pick-up, that object is
                // destroyed instead of the pickup's own GameObject.
                Destroy(spawnedItems[i].destroingObjAfterPickUp ? spawnedItems[i].destroingObjAfterPickUp : spawnedItems[i].gameObject);
            }
        }
        spawnedItems.Clear();
        for (int i = pickablesSaved.Count - 1; i >= 0; i--)
        {   
            if (pickablesSaved[i] != null)
            {
                Destroy(pickablesSaved[i]);
            }
        }
        pickablesSaved.Clear();
        for (int i = 0; i < pickables.Count; i++)
        {
            // Templates carrying a ProcessedFoodPickup are not cloned; the template itself is only
            // deactivated.
            if (pickables[i].GetComponent<ProcessedFoodPickup>() != null)
            {
                pickables[i].gameObject.SetActive(false);
            }
            else
            {
                GameObject obj = Instantiate(pickables[i]);
                obj.transform.SetParent(pickableHolder.transform,false);
                obj.SetActive(true);
                pickablesSaved.Add(obj);
            }
        }
        MonoSingleton<InventoryController>.Instance.RevertPlayerInventories(inventoryCopy);
        MonoSingleton<InventoryController>.Instance.RevertRecipeInventory(recipeInventoryCopy);
    }

    public void SaveItemsOnEscapeStart()
    {
        StartCoroutine(SaveItems());
        ItemPickup.onItemSpawn += AddSpawnedItemToList;
    }

    IEnumerator SaveItems()
    {
        MonoSingleton<InventoryController>.Instance.RemoveItemsFromAllInvnetories();
        ItemDatabase db = MonoSingleton<InventoryController>.Instance.Database;
        ItemData item;
        db.FindItemByName("Oxygen Bottle", out item);
        int amount;
        MonoSingleton<InventoryController>.Instance.OxygenTankItemContainer.TryAddItem(item,1,out amount);
        db.FindItemByName("SuitBattery", out item);
        MonoSingleton<InventoryController>.Instance.BatteryItemContainer.TryAddItem(item,1,out amount);
        db.FindItemByName("Water Bottle", out item);
        MonoSingleton<InventoryController>.Instance.WaterItemContainer.TryAddItem(item,1,out amount);
        db.FindItemByName("Broken Space Helmet", out item);
        MonoSingleton<InventoryController>.Instance.HelmetItemContainer.TryAddItem(item,1,out amount);
        inventoryCopy.Clear();
        recipeInventoryCopy.Clear();
        // WaitForSecondsRealtime ignores Time.timeScale, so the snapshot below is taken one second
        // later even if the game is paused.
        yield return new WaitForSecondsRealtime(1f);
        MonoSingleton<InventoryController>.Instance.CopyPlayerInventoryies(inventoryCopy);
        MonoSingleton<InventoryController>.Instance.CopyRecipeInventory(recipeInventoryCopy);
        RestartItems();
    }

    public void CheckPointSaveItems()
    {
        inventoryCopy.Clear();
        recipeInventoryCopy.Clear();
        MonoSingleton<InventoryController>.Instance.CopyPlayerInventoryies(inventoryCopy);
        MonoSingleton<InventoryController>.Instance.CopyRecipeInventory(recipeInventoryCopy);
    }
    
    public void CheckPointLoadItems()
    {
        // Inventories are emptied first, so the revert starts from empty inventories.
        MonoSingleton<InventoryController>.Instance.RemoveItemsFromAllInvnetories();
        MonoSingleton<InventoryController>.Instance.RevertPlayerInventories(inventoryCopy);
        MonoSingleton<InventoryController>.Instance.RevertRecipeInventory(recipeInventoryCopy);
    }

    void AddSpawnedItemToList(ItemPickup pickup)
    {
        spawnedItems.Add(pickup);
    }

    void OnDestroy()
    {
        // onItemSpawn is static, so without this removal it would keep a reference to this
        // destroyed component.
        ItemPickup.onItemSpawn -= AddSpawnedItemToList;
    }
}
