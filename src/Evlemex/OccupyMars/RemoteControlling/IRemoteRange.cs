/*
 * Declares a node in a graph of remote ranges: transform, range and squared range, neighbour list,
 * settable BFS checked flag, id, condition check, and map range sprite toggle.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evlemex.OccupyMars.RemoteControlling
{
    public interface IRemoteRange
    {
        bool CheckConditions();

        Transform Transform { get; }

        float Range { get; }

        float RangeSqr { get; }

        List<IRemoteRange> Neighbors { get; }

        bool BFSChecked { get; set; }

        int ID { get; }

        void ToggleVisabilityMapRangeSprite(bool value);
    }
}
