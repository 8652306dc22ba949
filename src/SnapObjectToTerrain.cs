/*
 * Snaps this object onto the terrain once DataManager raises OnLoadDataAfter2xBuildings,
 * unsubscribing when destroyed. Subscription happens in Start, so an event raised before then
 * doesn't snap this object. Exceptions from the snap are logged with their stack trace rather than
 * propagated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

public class SnapObjectToTerrain : MonoBehaviour
{
    void Start()
    {
        DataManager.OnLoadDataAfter2xBuildings += Snap;
    }

    void OnDestroy()
    {
        DataManager.OnLoadDataAfter2xBuildings -= Snap;
    }

    void Snap()
    {
        try
        {
            RaycastHit hit;
            transform.SnapToTerrain(100, 100, out hit);
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception caught: " + ex.Message);
            Debug.LogError("Stack Trace: " + ex.StackTrace);
        }
    }
}
