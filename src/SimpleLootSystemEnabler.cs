/*
 * On the first player-layer entry into its trigger, rolls every listed item spot once; later
 * entries do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class SimpleLootSystemEnabler : MonoBehaviour
{
    public List<MMOutpostItemSpot> ItemDropSpots;
    bool ItemSpawned;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("PlayerLayer"))
        {
            if (!ItemSpawned)
            {
                for (int i = 0; i < ItemDropSpots.Count; i++)
                {
                    ItemDropSpots[i].RandItem();
                }
                // The flag lives only on this instance, while the spots' own save keys stop
                // repeats across loads.
                ItemSpawned = true;
            }
        }
    }
}
