/*
 * Button hook that asks the shared building-info list to show the entry at loadID.
 */
using UnityEngine;

public class LoadSingleBuildingInfo : MonoBehaviour
{
    public int loadID;
    public void LoadInfo()
    {
        LoadBuildingInfoData.Instance.LoadItem(loadID);
    }
}
