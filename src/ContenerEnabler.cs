/*
 * In Campaign mode this deactivates the free-play container at start; the campaign container is
 * not touched here.
 */
using UnityEngine;

public class ContenerEnabler : MonoBehaviour
{
    [Header("Kampania")]
    public GameObject containerCampaign;
    [Header("Free Play")]
    public GameObject containerFP;

    void Start()
    {
        if (DataManager.Instance.GetMode() == GameMode.Campaign)
            containerFP.SetActive(false);
    }
}
