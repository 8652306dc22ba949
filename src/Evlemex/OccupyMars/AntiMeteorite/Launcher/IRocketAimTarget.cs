/*
 * Contract for something a rocket can aim at and damage, with an aimed flag and an active state.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.AntiMeteorite.Launcher
{
    public interface IRocketAimTarget
    {
        void OnRocketDamage();

        Transform Transform { get; }

        bool IsAimed { get; set; }

        bool IsActive { get; }
    }
}
