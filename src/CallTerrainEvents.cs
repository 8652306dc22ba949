/*
 * Shows or hides rocks together with this terrain. Once SetRocks has supplied a rocks object,
 * enabling and disabling toggle that object directly. Until then, the terrain and the new state go
 * to the RocksForCampaign.SetActiveEvent delegate, if one is assigned.
 */
using UnityEngine;

public class CallTerrainEvents : MonoBehaviour
{
    private GameObject mRocks;

    private void OnEnable()
    {
        if (!HasSetRocks())
        {
            if (RocksForCampaign.SetActiveEvent != null)
                RocksForCampaign.SetActiveEvent(this.GetComponent<Terrain>(), true);
        }
        else
        {
            mRocks.SetActive(true);
        }
    }

    private void OnDisable()
    {
        if (!HasSetRocks())
        {
            if (RocksForCampaign.SetActiveEvent != null)
                RocksForCampaign.SetActiveEvent(this.GetComponent<Terrain>(), false);
        }
        else
        {
            mRocks.SetActive(false);
        }
    }

    public bool HasSetRocks()
    {
        // Unity's null comparison also treats a destroyed rocks object as unset, which sends
        // control back to the event.
        if (mRocks == null)
        {
            return false;
        }
        
        return true;
    }

    public void SetRocks(GameObject rocksToSet)
    {
        mRocks = rocksToSet;
    }
}
