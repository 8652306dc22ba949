/*
 * Places numbered targets of a MultiTarget around an HQ. Target 2 goes to the HQ's first water
 * plug and targets 3 to 6 to the first four ground-floor sockets. It can also drop group-1 targets
 * that sit on a given incubator.
 */
using Evlemex.OccupyMars.ElecSubsSystem.Substance;
using Evlemex.OccupyMars.HQ.Facility;
using Evlemex.OccupyMars.PlantSystem;
using Evlemex.QuestSystem;
using System.Collections.Generic;
using UltimateSurvival.Building;
using UnityEngine;

public class HQFoodDeviceTargets : MultiTarget
{
    List<Socket> groundFloorSockets = new List<Socket>();

    public void SetHQWaterPlug(Transform HQ)
    {
        GetTransformByID(2).position = HQ.GetComponent<SingleWaterDevice>().inHub.plugs[0].transform.position;

        List<Socket> sockets = new List<Socket>(HQ.GetComponentsInChildren<Socket>());

         // Ground-floor sockets are those named with "Low" that have more than one piece offset;
         // at least four must match or the indexing below throws.
         groundFloorSockets = sockets.FindAll(s => s.name.Contains("Low") && s.PieceOffsets.Count > 1);

        GetTransformByID(3).position = groundFloorSockets[0].transform.position;
        GetTransformByID(4).position = groundFloorSockets[1].transform.position;
        GetTransformByID(5).position = groundFloorSockets[2].transform.position;
        GetTransformByID(6).position = groundFloorSockets[3].transform.position;
    }

    public void RemoveIncubatorTarget(Transform incubator)
    {
        Transform incSlot = incubator.GetComponentInChildren<Incubator>().transform;
        for (int i = 0; i < targets[1].singleTarget.Count; i++)
        {
            // A squared distance under 1.3 means within about 1.14 units of the incubator slot.
            if (Vector3.SqrMagnitude(targets[1].singleTarget[i].transform.position - incSlot.position) < 1.3)
            {
                RemoveSingleTarget(targets[1].targetIndex[i]);
            }
        }
    }
}
