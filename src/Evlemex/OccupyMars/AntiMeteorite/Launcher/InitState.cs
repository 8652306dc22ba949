/*
 * Idle state that waits until the launcher has both an aim target and ammo, then installs
 * AimState. With initialize true it stores each aimer's current local rotation as its default and
 * activates the supplier; ReturnDefaultState passes false, so the stored defaults stay.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.AntiMeteorite.Launcher
{
    public class InitState : LauncherState
    {
        /// <summary>
        /// Stays valid while either is missing; a set target with 0 ammo still keeps the launcher
        /// idle.
        /// </summary>
        protected override bool IsValid => launcher.AimTarget == null || launcher.AmmoAmount == 0;
        public override RocketLauncher.LauncherActionState Action => RocketLauncher.LauncherActionState.Default;

        public override bool ActionAllowed => true;

        public override bool ReadyToShot => false;

        public InitState(RocketLauncher launcher, bool initialize = true) : base(launcher)
        {
            Debug.Log("init state");
            if (!initialize)
                return;
            for (int i = 0; i < launcher.Aimers.Length; i++)
            {
                launcher.Aimers[i].DefaultRotation = launcher.Aimers[i].Source.localRotation.eulerAngles;
            }
            launcher.Supplier.Activate();
        }

        protected override void OnExit()
        {
            launcher.State = new AimState(launcher);
        }

        protected override void OnAction(float deltaTime)
        {
        }

    }
}
