/*
 * On the first player-layer entry into its trigger, calls RandItem on every spot in LootSpotList
 * and logs each step.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnLootItem : MonoBehaviour
{
    public List<MMOutpostItemSpot> LootSpotList = new List<MMOutpostItemSpot>();
    bool ItemSpawned;

    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("OnTriggerEnter");
        if (other.gameObject.layer == LayerMask.NameToLayer("PlayerLayer"))
        {
            Debug.Log("inside");
            if (!ItemSpawned)
            {
                for (int i = 0; i < LootSpotList.Count; i++)
                {
                    Debug.Log("spawn");
                    LootSpotList[i].RandItem();
                }
                // The flag is set after the loop, so a later entry never rolls the spots again
                // from this component.
                ItemSpawned = true;
            }
        }
    }
}
