/*
 * Keeps the harvest quest's marker transforms. The hub gives its getter to missions and removes
 * entries 1 and 2 from the MultiTarget on the first transform.
 */
using System.Collections.Generic;
using Evlemex.QuestSystem;
using UnityEngine;

namespace Evlemex.OccupyMars.QuestSystem
{
public class QuestReferenceGetterGreenhouse : QuestReferenceGetter
{
    [SerializeField]
    private List<Transform> harvestPlantsfMultitargetTransform = new List<Transform>();
    
    public List<Transform> GetharvestPlantsfMultitargetQuestTransform()
    {
        return harvestPlantsfMultitargetTransform;
    }
}
}
