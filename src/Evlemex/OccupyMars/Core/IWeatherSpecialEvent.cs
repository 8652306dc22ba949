/*
 * Declares an event lifecycle: accepting returns an int, loading takes a box ID instead, then
 * complete, end and reset.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.Core
{
    public interface IWeatherSpecialEvent
    {
        int AcceptEvent(Transform parentSpawn);

        void LoadAcceptEvent(Transform parentSpawn, int boxID);

        void CompleteEvent();

        void EndEvent();

        void ResetEvent();
    }
}
