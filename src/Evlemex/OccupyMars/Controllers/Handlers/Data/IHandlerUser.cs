/*
 * Declares what a handler user adds to IPivot: settable squared distance values for usage, an
 * output RawImage, an Animator, a settable in-move flag, and three calls for ending usage or
 * device connectedness.
 */
using DrLuke.Animations;
using Evlemex.OccupyMars.Controllers.Additional;
using Evlemex.OccupyMars.Controllers.Additional.Properties;
using UnityEngine;
using UnityEngine.UI;

namespace Evlemex.OccupyMars.Controllers.Handlers.Data
{
    public interface IHandlerUser : Evlemex.OccupyMars.Controllers.Additional.Properties.IPivot
    {
        float UsageDistanceSqr
        { get; set; }

        float UsageMaxDistanceToFreeUseSqr
        { get; set; }

        RawImage OutputStream
        { get; }

        Animator Animator { get; }

        bool InMove
        { get; set; }

        void OnEndUsage();

        void EndUsageMain();

        void StopDeviceConnectedness();
    }
}
