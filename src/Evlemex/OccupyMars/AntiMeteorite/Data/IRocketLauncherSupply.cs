/*
 * Contract for a launchable rocket supply: it exposes its Unity object, transform, rigidbody,
 * speed, rotation speed, fly direction and pickup item, carries launched and reusable flags, and
 * offers launch, activate and deactivate calls plus explode and end-of-flight events.
 */
using System;

using UltimateSurvival;

using UnityEngine;

namespace Evlemex.OccupyMars.AntiMeteorite.Data
{
    public interface IRocketLauncherSupply
    {
        /// <summary>
        /// Holds Base or Custom from ControlBehaviour.
        /// </summary>
        ControlBehaviour ControlType { get; set; }

        Vector3 FlyDirection { get; set; }

        GameObject GameObject { get; }

        float RotationSpeed { get; }

        Transform Transform { get; }

        Rigidbody Body { get; }

        int AmountOfRocketsInSlot { get; }

        bool isLaunched { get; set; }
        bool isReusable { get; set; }

        event Action OnExplode;
        event Action OnEndFly;

        void Launch();

        void Activate();

        void Deactivate();

        float Speed { get; }

        ItemPickup ItemPickup { get; }

        /// <summary>
        /// Code outside the implementing type can only add or remove its own OnEndFly handlers, so
        /// clearing them all goes through this method.
        /// </summary>
        void ClearOnEndFlyEvent();
    }
}
