/*
 * Spawns loot at most once per spawner position. StartSpawningItems stores a saved flag keyed by
 * that position, then places the guaranteed objects and then a rolled number of weighted random
 * items. Both kinds draw spots from one shared pool of unused spot indexes, so no two items share
 * a spot. Without coop the prefabs are instantiated locally. With coop, only a spawn request
 * carrying the item name and a position is sent.
 */
using System;
using System.Collections.Generic;
using Evlemex;
using Evlemex.OccupyMars.MarsCoop;
using UltimateSurvival;
using UnityEngine;

public class SpecyficLootSpawner : MonoBehaviour
{
    [SerializeField] private int howManyToSpawn;
    [SerializeField] private List<ItemToSpawn> itemsToSpawn = new List<ItemToSpawn>();
    [SerializeField] private List<ChancesForAdditionalItem> chancesForAdditionalItem = new List<ChancesForAdditionalItem>();
    [SerializeField] private List<GameObject> guarantedObjects = new List<GameObject>();
    [SerializeField] private List<GameObject> spotsToSpawn;

    /// <summary>
    /// indexesOfSpawn is the pool of unused spot indexes, and randomedSpots holds the spots picked
    /// for random items. Both are cleared at the start of each run.
    /// </summary>
    private List<int> randomedSpots = new List<int>();
    private List<int> indexesOfSpawn = new List<int>();
    /// <summary>
    /// howManyToSpawn plus any bonus rolled for the current run.
    /// </summary>
    private int howManyToSpawnTemporary;

    /// <summary>
    /// Chance, from 0 to 1, that a locally spawned random item with ItemPickUpDurability starts at
    /// half durability.
    /// </summary>
    [SerializeField] private float brokenChance = 0.2f;

    public List<GameObject> SpotsToSpawn
    {
        get => spotsToSpawn;
        set => spotsToSpawn = value;
    }

    [System.Serializable]
    public class ItemToSpawn
    {
        [SerializeField] GameObject itemGameobject;
        /// <summary>
        /// Relative weight: an item's odds are its wage divided by the sum of all wages.
        /// </summary>
        [SerializeField] private int wage;

        /// <summary>
        /// Cumulative range [StartWage, EndWage), rebuilt by StartSpawningItems before each run.
        /// </summary>
        private int startWage;
        private int endWage;

        public GameObject ItemGameobject { get => itemGameobject; }
        public int Wage { get => wage;}
        public int StartWage { get => startWage; set => startWage = value; }
        public int EndWage { get => endWage; set => endWage = value; }
    }

    [System.Serializable]
    public class ChancesForAdditionalItem
    {
        [SerializeField] private int howMany;
        [SerializeField] private float chance;

        public int HowMany { get => howMany;}
        public float Chance { get => chance;}
    }

    private void SpawnItems()
    {
        // Stops early when the pool runs out, so fewer items spawn than requested if there are too
        // few spots.
        for (int i = 0; i < howManyToSpawnTemporary && indexesOfSpawn.Count > 0; i++)
        {
            // The integer Random.Range excludes its upper bound, so the index is always valid.
            int indexToRemove = UnityEngine.Random.Range(0, indexesOfSpawn.Count);
            int indexOfSpawn = indexesOfSpawn[indexToRemove];

            indexesOfSpawn.RemoveAt(indexToRemove);

            randomedSpots.Add(indexOfSpawn);
        }

        foreach (var index in randomedSpots)
        {
            SpawnItemOnSpot(spotsToSpawn[index]);
        }
    }

    private void SpawnGuarantedItems()
    {
        for (int i = 0; i < guarantedObjects.Count && indexesOfSpawn.Count > 0; i++)
        {
            int indexToRemove = UnityEngine.Random.Range(0, indexesOfSpawn.Count);
            int indexOfSpawn = indexesOfSpawn[indexToRemove];

            indexesOfSpawn.RemoveAt(indexToRemove);

            if (MarsCoopManager.CoopActive)
            {
                // X and Z come from GetAbsolutePosition, while Y is taken straight from the spot.
                // Rotation is not sent.
                var tempPosition = StandardCords.GetAbsolutePosition(spotsToSpawn[indexOfSpawn].transform.position, false);

                // Falls back to the static request when there is no manager instance or outpost
                // manager.
                if (MarsCoopManager.Instance != null && MarsCoopManager.Instance.OutpostManager != null)
                {
                    MarsCoopManager.Instance.OutpostManager.RequestItemSpawnClient(guarantedObjects[i].GetComponent<ItemPickup>().ItemName,
                    new Vector3(tempPosition.x,
                     spotsToSpawn[indexOfSpawn].transform.position.y, tempPosition.z));
                }
                else
                {
                    MarsCoopOutpostManager.RequestSpecificLootSpawnStatic(guarantedObjects[i].GetComponent<ItemPickup>().ItemName, 
                    new Vector3(tempPosition.x,
                     spotsToSpawn[indexOfSpawn].transform.position.y, tempPosition.z));
                }
            }
            else
            {
                // Guaranteed items skip the brokenChance roll.
                GameObject itemCopy = Instantiate(guarantedObjects[i]);

                ItemPickup itemPickUp = itemCopy.GetComponent<ItemPickup>();

                if (itemPickUp != null)
                {
                    itemPickUp.ItemToAdd.LootItem = true;
                }

                itemCopy.transform.position = spotsToSpawn[indexOfSpawn].transform.position;
                itemCopy.transform.eulerAngles = spotsToSpawn[indexOfSpawn].transform.eulerAngles;
            }
        }
    }

    private void SpawnItemOnSpot(GameObject spot)
    {
        // Example: weights 5, 3 and 2 give ranges [0,5), [5,8) and [8,10), and the roll is 0 to 9.
        int randomedWage = UnityEngine.Random.Range(0, itemsToSpawn[itemsToSpawn.Count - 1].EndWage);

        // Scanning from the end picks the first item whose StartWage is at most the roll. A roll
        // of 6 fails 8 and matches 5, giving the second item. An item with weight 0 shares its
        // StartWage with the next item and is never picked.
        for (int i = itemsToSpawn.Count - 1; i >= 0; i--)
        {
            if (randomedWage >= itemsToSpawn[i].StartWage)
            {
                if (!MarsCoopManager.CoopActive)
                {
                    GameObject itemCopy = Instantiate(itemsToSpawn[i].ItemGameobject);

                    itemCopy.transform.position = spot.transform.position;
                    itemCopy.transform.eulerAngles = spot.transform.eulerAngles;

                    ItemPickup itemPickUp = itemCopy.GetComponent<ItemPickup>();

                    if (itemPickUp != null)
                    {
                        itemPickUp.ItemToAdd.LootItem = true;
                    }

                    if (itemCopy.GetComponent<ItemPickUpDurability>() != null && UnityEngine.Random.Range(0f, 1f) < brokenChance)
                    {
                        itemCopy.GetComponent<ItemPickUpDurability>().SetDurabilityToHalf();
                    }
                }
                else
                {

                    var tempPosition = StandardCords.GetAbsolutePosition(spot.transform.position, false);

                    if (MarsCoopManager.Instance != null && MarsCoopManager.Instance.OutpostManager != null)
                        MarsCoopManager.Instance.OutpostManager.RequestItemSpawnClient(itemsToSpawn[i].ItemGameobject.GetComponent<ItemPickup>().ItemName,
                        new Vector3(tempPosition.x,
                         spot.transform.position.y, tempPosition.z));
                    else
                        MarsCoopOutpostManager.RequestSpecificLootSpawnStatic(itemsToSpawn[i].ItemGameobject.GetComponent<ItemPickup>().ItemName,
                        new Vector3(tempPosition.x,
                         spot.transform.position.y, tempPosition.z));
                }
                // One item per spot.
                break;
            }
        }
    }

    [ContextMenu("StartSpawningItems")]
    public void StartSpawningItems()
    {
        // The save keys embed position text, so the invariant culture is set while they are built,
        // and the previous culture is restored afterwards.
        var previousCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
        DataManager.Instance.SaveFileManager.SetCulture(System.Globalization.CultureInfo.InvariantCulture);

        // Once this flag is saved, later calls at the same position spawn nothing.
        if (!ES2.Exists("EnviroData?tag=SpecyficItem" + StandardCords.GetSaveString(transform.position, false)))
        {
            // The flag is written before anything spawns.
            ES2.Save(true, "EnviroData?tag=SpecyficItem" + StandardCords.GetSaveString(transform.position, false));
            DataManager.Instance.SaveFileManager.SetCulture(previousCulture);

            randomedSpots.Clear();
            indexesOfSpawn.Clear();

            for (int i = 0; i < spotsToSpawn.Count; i++)
            {
                indexesOfSpawn.Add(i);
            }

            howManyToSpawnTemporary = howManyToSpawn;

            // Example: entries {1, 0.5} and {2, 0.1} are scanned from the last. A roll of 0.05
            // adds 2, 0.3 adds 1, and 0.7 adds nothing. Only the first match from the end counts.
            float randomValueForAdditionalItems = UnityEngine.Random.Range(0f, 1f);

            for (int i = chancesForAdditionalItem.Count - 1; i >= 0; i--)
            {
                if (randomValueForAdditionalItems < chancesForAdditionalItem[i].Chance)
                {
                    howManyToSpawnTemporary += chancesForAdditionalItem[i].HowMany;
                    break;
                }
            }

            // Builds the consecutive weight ranges that SpawnItemOnSpot rolls against.
            int startWageTemporary = 0;

            for (int i = 0; i < itemsToSpawn.Count; i++)
            {
                itemsToSpawn[i].StartWage = startWageTemporary;
                startWageTemporary += itemsToSpawn[i].Wage;
                itemsToSpawn[i].EndWage = startWageTemporary;
            }

            // Guaranteed objects draw their spots first, and random items take what remains.
            SpawnGuarantedItems();
            SpawnItems();
        }

        DataManager.Instance.SaveFileManager.SetCulture(previousCulture);
    }
}
