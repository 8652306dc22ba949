/*
 * Declares the read-only state a usable device exposes on top of IPivot: identity start rotation,
 * blocked horizontal or vertical view, camera mode, controller or self use, and whether it is in
 * use.
 */
using UnityEngine;
using Evlemex.OccupyMars.Controllers.Additional.Properties;
using Evlemex.Additional;
using DrLuke.Animations;

namespace Evlemex.OccupyMars.Controllers.Devices.Data
{
    public interface IUsableRestricted : IPivot
    {
        bool IdentityStartRotation
        { get; }

        bool HorizontalViewBlocked
        { get; }

        bool VerticalViewBlocked
        { get; }

        CameraModes CameraMode
        { get; }

        UseMethod UsageMethod
        { get; }

        bool InUse
        { get; }
    }

    public enum UseMethod
    { Controller, Self }
}
