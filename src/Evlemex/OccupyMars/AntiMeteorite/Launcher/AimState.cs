/*
 * Drives the launcher while it is aiming, valid only while there is an aim target and ammo
 * remains. Each action turns every aimer toward the target and realigns the pistons. It reports
 * ready to shoot only when all aimers are aligned, the shot cooldown has run out and ammo is left.
 * The hide-on-shot colliders are switched off on entry and back on at exit, and exit hands the
 * launcher to a ReturnDefaultState in Init mode.
 */
using UnityEngine;
using Evlemex.OccupyMars.AntiMeteorite.Launcher;
using UltimateSurvival;
using Evlemex.OccupyMars.AntiMeteorite.Data;
using System;


namespace Evlemex.OccupyMars.AntiMeteorite.Launcher
{
    public class AimState : LauncherState
    {
        private bool readyToShot;

        protected override bool IsValid => launcher.AimTarget != null && launcher.AmmoAmount > 0;

        public override RocketLauncher.LauncherActionState Action => RocketLauncher.LauncherActionState.Aiming;
        public override bool ReadyToShot => readyToShot;
        public override bool ActionAllowed => true;

        public AimState(RocketLauncher launcher) : base (launcher)
        {
            launcher.EnableColliders(false);
        }

        protected override void OnExit()
        {
            launcher.EnableColliders(true);
            launcher.State = new ReturnDefaultState(launcher, ReturnDefaultState.DefaultState.Init);
        }

        protected override void OnAction(float deltaTime)
        {
            // Reads AimTarget without a null check, so this relies on IsValid having held.
            var target = launcher.AimTarget.position;

            int aimersAligned = 0;

            for (int i = 0; i < launcher.Aimers.Length; i++)
            {
                launcher.Aimers[i].AimToTarget(target);

                if (launcher.Aimers[i].AlignedToTarget)
                    aimersAligned++;
            }
            launcher.AlignPistols();

            // The aligned count must equal the aimer count, so one lagging aimer blocks the shot.
            // With zero aimers, 0 == 0 and alignment never blocks.
            readyToShot = (aimersAligned == launcher.Aimers.Length && launcher.ShotAllowed && launcher.AmmoAmount != 0);
        }
    }
}
