/*
 * Exposes the workshop go-to-HQ transforms and shows or hides the first one as the quest trigger;
 * both toggles need the list to hold at least one entry.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.QuestSystem;
using UnityEngine;

public class QuestReferenceGetterWorkshop : QuestReferenceGetter
{
    [SerializeField]
    private List<Transform> workshopGoToHQ = new List<Transform>();

    public List<Transform> GetWorkshopGoToHQ()
    {
        return workshopGoToHQ;
    }

    public void EnableGoToHQTrigger()
    {
        workshopGoToHQ[0].transform.gameObject.SetActive(true);
    }

    public void DisableGoToHQTrigger()
    {
        workshopGoToHQ[0].transform.gameObject.SetActive(false);
    }
}
