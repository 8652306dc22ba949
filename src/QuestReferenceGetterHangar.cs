/*
 * Exposes the serialized hangar part-cover transforms to quest code; the getter returns the list
 * itself, not a copy.
 */
using System.Collections.Generic;
using Evlemex.OccupyMars.QuestSystem;
using UnityEngine;

public class QuestReferenceGetterHangar : QuestReferenceGetter
{
    [SerializeField]
    private List<Transform> hangarSpottyPartCover = new List<Transform>();

    #region Getters

    public List<Transform> GetHangarSpottyPartCover()
    {
        return hangarSpottyPartCover;
    }

    #endregion
}
