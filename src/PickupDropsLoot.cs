/*
 * Keeps a set number of loot items scattered around the local player, starting a few seconds after
 * the start-button event. A coroutine fills the set, then every second drops destroyed entries,
 * moves items that fell too far away to a spot ahead of the player, and respawns items up to
 * ItemCount. Each item is snapped to the terrain and offset, and items that fail to snap are
 * destroyed and retried on a later frame.
 */
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

public class PickupDropsLoot : MonoBehaviour
{
    Transform player;
    [SerializeField] List<Transform> ItemsToDrop;
    [SerializeField] Transform DropsParent;
    [SerializeField] float DropRadius;
    [SerializeField] int ItemCount;
    [SerializeField] Vector3 ItemsOffset;
    Vector3 targetposition;
    Transform tempItem;
    [SerializeField] List<Transform> DropedItems;

    private void Start()
    {
        player = GameController.LocalPlayer.transform;
        // Spawning waits for the start-button event, and OnDestroy unsubscribes so no stale
        // handler remains.
        DataManager.OnStartButtonClick += Init;
    }

    private void OnDestroy()
    {
        DataManager.OnStartButtonClick -= Init;
    }

    void Init()
    {
        StartCoroutine(DropItems());
    }

    IEnumerator DropItems()
    {
        yield return new WaitForSeconds(3f);
        // The first fill scatters items over a square of side 2×DropRadius around the player, within
        // one frame while snapping succeeds.
        while (DropedItems.Count < ItemCount)
        {
            int countBefore = DropedItems.Count;
            SpawnItem(true);
            // A failed snap adds nothing, and yielding a frame here keeps the retry loop from
            // running endlessly within one frame.
            if (DropedItems.Count == countBefore) yield return null;
        }

        yield return new WaitForSeconds(5f);

        while (true)
        {
            // Entries whose objects were destroyed are removed so their slots refill below.
            DropedItems.RemoveAll((Transform item) => { return item == null; });
            foreach (var item in DropedItems)
            {
                // For example, with DropRadius 50, items beyond 75 units move to about 40 units
                // ahead of the player, jittered by up to 10 units on x and z.
                if (Vector3.Distance(item.position, player.position) > DropRadius * 1.5f)
                {
                    GetTargetPosition(false);
                    item.position = targetposition;
                    // A relocated item that fails to snap stays at the unsnapped spot and remains
                    // in the list.
                    if (item.SnapToTerrain(500f, 500f, out RaycastHit hit))
                    {
                        item.position += ItemsOffset;
                        item.Rotate(transform.up, Random.Range(-180, 180));
                    }
                }
            }

            while (DropedItems.Count < ItemCount)
            {
                int countBefore = DropedItems.Count;
                SpawnItem(false);
                if (DropedItems.Count == countBefore) yield return null;
            }

            yield return new WaitForSeconds(1f);
        }
    }

    void SpawnItem(bool firstspawn)
    {
        // Drop places the item at the targetposition field, so that field must be set first.
        GetTargetPosition(firstspawn);
        Drop(targetposition);
    }

    void GetTargetPosition(bool firstspawn)
    {
        if (firstspawn)
        {
            targetposition = player.position + new Vector3(Random.Range(-DropRadius, DropRadius), 0, Random.Range(-DropRadius, DropRadius));
        }
        else
        {
            targetposition = player.position + player.forward * DropRadius * 0.8f;
            targetposition += new Vector3(Random.Range(-DropRadius * 0.2f, DropRadius * 0.2f), 0, Random.Range(-DropRadius * 0.2f, DropRadius * 0.2f));
        }
    }

    void Drop(Vector3 dropposition)
    {
        tempItem = Instantiate(ItemsToDrop[Random.Range(0, ItemsToDrop.Count)], targetposition, Quaternion.identity, DropsParent);

        if (tempItem.SnapToTerrain(500f, 500f, out RaycastHit hit))
        {
            tempItem.position += ItemsOffset;
            tempItem.Rotate(transform.up, Random.Range(-180, 180));
            DropedItems.Add(tempItem);
        }
        else
        {
            Destroy(tempItem.gameObject);
        }
    }
}
