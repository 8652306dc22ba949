/*
 * Spawns at most one loot item at this spot per save, using one of four modes checked in order: a
 * random entry from a local list, a box item, a special item, or a general drop-table item. Each
 * mode first looks for a save entry under this spot's key and does nothing when one exists, so an
 * item is rolled once and the picked index is recorded. Outside co-op the item is instantiated
 * here, while in co-op a spawn request by item name goes to the outpost manager. OnDestroy hands
 * the rolled entry back to the drop table when the spot unloads far from the player.
 */
using Evlemex.OccupyMars.DynamicSaveHelpers;
using Evlemex.OccupyMars.MarsCoop;
using Evlemex.OccupyMars.SaveSystem;
using System.Collections.Generic;
using UltimateSurvival;
using UltimateSurvivalMod;
using UnityEngine;

public class MMOutpostItemSpot : MonoBehaviour
{
    /// <summary>
    /// When set, the save key comes from an IIdentifyable component on parentIdentifier instead of
    /// from this spot's position.
    /// </summary>
    public bool useID;
    public GameObject parentIdentifier;
    public ItemParentSaver ItemParentSaver { get; set; }

    public bool isSpecial;
    public bool itemBox;
    public bool spawnRandomFromList;
    [SerializeField] List<GameObject> ListOfObjectsToSpawn;

    public GameObject spawnSpecyficItem;
    public int itemID;
    public GameObject spawnedItem;
    /// <summary>
    /// Drop-table coordinates of the rolled item, which OnDestroy passes back through ReturnItem.
    /// </summary>
    int index;
    int listID;

    public void RandItem()
    {
        bool spawned = false;

        string saveIdentifier = string.Empty;

        if (useID)
        {
            // Without an IIdentifyable component the error is logged and no identifier from the
            // parent is used for the key.
            if(parentIdentifier.TryGetComponent(out IIdentifyable identifier))
            {
                saveIdentifier = identifier.GetSaveIdentifier();
            }
            else
            {
                Debug.LogError($"MMOutpostItemSpot: parentIdentifier does not have IIdentifyable component!");
            }
        }
        else
        {
            saveIdentifier = "EnviroData?tag=MMOutpostItem" + StandardCords.GetSaveString(transform.position);
        }

        // The modes are exclusive and checked in this order, so spawnRandomFromList wins over
        // itemBox and isSpecial when several flags are set.
        if (spawnRandomFromList)
        {
            if (!ES2.Exists(saveIdentifier))
            {
                // An empty list spawns and saves nothing, so the spot can roll again later.
                if (ListOfObjectsToSpawn.Count > 0)
                {
                    int tempIndex = Random.Range(0, ListOfObjectsToSpawn.Count);
                    spawnedItem = Instantiate(ListOfObjectsToSpawn[tempIndex]);
                    ItemPickup ip = spawnedItem.GetComponent<ItemPickup>();
                    if (ip != null)
                    {
                        ip.ItemToAdd.LootItem = true;
                    }
                    // The clone has no parent, so its local position equals this world position.
                    spawnedItem.transform.localPosition = transform.position;
                    spawnedItem.transform.eulerAngles = transform.eulerAngles;
                    spawned = true;
                    // This mode always spawns locally, with no co-op request, and saves only the
                    // list index.
                    ES2.Save(tempIndex, saveIdentifier);
                }
            }
        }
        else if (itemBox)
        {
            if (!ES2.Exists(saveIdentifier))
            {
                // Box items always come from list 3 of the drop table.
                listID = 3;
                index = GameControllerSecond.Instance.MMDropTable.RandBoxItem(out index);
                GameObject tempItem = GameControllerSecond.Instance.MMDropTable.GetItem(listID, index);
                if (tempItem != null)
                {
                    if (!MarsCoopManager.CoopActive)
                    {
                        spawnedItem = Instantiate(tempItem);
                        ItemPickup ip = spawnedItem.GetComponent<ItemPickup>();
                        if (ip != null)
                        {
                            ip.ItemToAdd.LootItem = true;
                        }
                        spawnedItem.transform.localPosition = transform.position;
                        spawned = true;
                    }
                    else
                    {
                        // In co-op nothing is instantiated here and spawned stays false. The
                        // request carries absolute x and z with the local height.
                        Vector3 posToFindID = StandardCords.GetAbsolutePosition(transform.position);
                        if (MarsCoopManager.Instance != null && MarsCoopManager.Instance.OutpostManager != null)
                        {
                            MarsCoopManager.Instance.OutpostManager.RequestItemSpawnClient(tempItem.GetComponent<ItemPickup>().ItemName, new Vector3(posToFindID.x, transform.position.y, posToFindID.z));
                        }
                        else
                        {
                            // When no manager instance is available, the request goes through the
                            // static method instead.
                            MarsCoopOutpostManager.RequestItemSpawnStatic(tempItem.GetComponent<ItemPickup>().ItemName,
                        new Vector3(posToFindID.x,
                        transform.position.y,
                        posToFindID.z));
                        }
                    }

                }
                // The index is saved even when the table returned no item, so the roll is not
                // repeated.
                ES2.Save(index, saveIdentifier);
                // The list id is stored under a separate position-based key.
                ES2.Save(listID, "EnviroData?tag=MMOutpostListID" + StandardCords.GetSaveString(transform.position));
            }
        }
        else if (isSpecial)
        {
            if (!ES2.Exists(saveIdentifier))
            {
                GameObject tempItem = null;
                if (spawnSpecyficItem == null)
                {
                    tempItem = GameControllerSecond.Instance.MMDropTable.RandSpecialItem(out index);
                }
                else
                {
                    // A fixed item drops with probability dropChance. For example, 0.3 spawns it
                    // on about three rolls in ten.
                    if (Random.Range(0f, 1f) < GameControllerSecond.Instance.MMDropTable.dropChance)
                    {
                        tempItem = spawnSpecyficItem;
                    }
                    // An index of -1 marks a roll that used spawnSpecyficItem rather than a table
                    // entry.
                    index = -1;
                }


                if (tempItem != null)
                {
                    if (!MarsCoopManager.CoopActive)
                    {
                        spawnedItem = Instantiate(tempItem);
                        spawnedItem.transform.localPosition = transform.position;
                        ItemPickup ip = spawnedItem.GetComponent<ItemPickup>();
                        if (ip != null)
                        {
                            ip.ItemToAdd.LootItem = true;
                        }
                        spawned = true;
                    }
                    else
                    {
                        Vector3 posToFindID = StandardCords.GetAbsolutePosition(transform.position);
                        if (MarsCoopManager.Instance != null && MarsCoopManager.Instance.OutpostManager != null)
                        {
                            MarsCoopManager.Instance.OutpostManager.RequestItemSpawnClient(tempItem.GetComponent<ItemPickup>().ItemName, new Vector3(posToFindID.x, transform.position.y, posToFindID.z));
                        }
                        else
                        {
                            MarsCoopOutpostManager.RequestItemSpawnStatic(tempItem.GetComponent<ItemPickup>().ItemName,
                        new Vector3(posToFindID.x,
                        transform.position.y,
                        posToFindID.z));
                        }
                    }

                }
                // Special rolls save only the index, not a list id.
                ES2.Save(index, saveIdentifier);
            }
        }
        else
        {
            if (!ES2.Exists(saveIdentifier))
            {
                GameObject tempItem = null;
                if (spawnSpecyficItem == null)
                {
                    // The general table reports both the list and the index of its pick.
                    tempItem = GameControllerSecond.Instance.MMDropTable.GetItem(out listID, out index);
                }
                else
                {
                    if (Random.Range(0F, 1f) < GameControllerSecond.Instance.MMDropTable.dropChance)
                    {
                        tempItem = spawnSpecyficItem;
                    }
                    index = -1;
                }

                if (tempItem != null)
                {
                    if (!MarsCoopManager.CoopActive)
                    {
                        spawnedItem = Instantiate(tempItem);

                        ItemPickup ip = spawnedItem.GetComponent<ItemPickup>();
                        if (ip != null)
                        {
                            ip.ItemToAdd.LootItem = true;
                        }

                        spawnedItem.transform.localPosition = transform.position;
                        spawned = true;
                    }
                    else
                    {
                        Vector3 posToFindID = StandardCords.GetAbsolutePosition(transform.position);
                        if(MarsCoopManager.Instance != null && MarsCoopManager.Instance.OutpostManager != null)
                        {
                            MarsCoopManager.Instance.OutpostManager.RequestItemSpawnClient(tempItem.GetComponent<ItemPickup>().ItemName, new Vector3(posToFindID.x, transform.position.y, posToFindID.z));
                        }
                        else
                        {
                            MarsCoopOutpostManager.RequestItemSpawnStatic(tempItem.GetComponent<ItemPickup>().ItemName,
                        new Vector3(posToFindID.x,
                        transform.position.y,
                        posToFindID.z));
                        }
                    }

                }
                ES2.Save(index, saveIdentifier);
                ES2.Save(listID, "EnviroData?tag=MMOutpostListID" + StandardCords.GetSaveString(transform.position));
            }
        }

        // Only locally spawned items are registered here. The pickup gets a link to the saver, and
        // the saver gets an element under a free id with the item's default amount.
        if (spawned && ItemParentSaver)
        {
            ItemPickup itemPickup = spawnedItem.GetComponent<ItemPickup>();
            itemPickup.ItemParentSaver = ItemParentSaver;

            int id = ItemParentSaver.GetFreeId();
            ItemParentSaver.AddElement(new ItemParentSaver.ItemParentSaverElement(id, false, spawnedItem, itemPickup.m_DefaultAmount));
        }
    }

    /// <summary>
    /// Acts only for locally spawned items. Far from the player, the roll is returned and its key
    /// deleted so the spot can roll again. Within range, the pickup drops from the building
    /// instead.
    /// </summary>
    void OnDestroy()
    {
        if (spawnedItem != null)
        {
            // For example, a spot 600 units from the local player counts as out of range, while
            // one at 400 keeps its item.
            if (Vector3.Distance(transform.position, GameController.LocalPlayer.transform.position) > 500)
            {
                GameControllerSecond.Instance.MMDropTable.ReturnItem(listID, index);
                // This deletes the position-based key, which matches the key RandItem uses when
                // useID is off.
                ES2.Delete("EnviroData?tag=MMOutpostItem" + StandardCords.GetSaveString(transform.position));
            }
            else
            {
                if (spawnedItem)
                {
                    spawnedItem.GetComponent<ItemPickup>().DropPickupFromBuilding();
                }
                return;
            }
        }
    }
}
