/*
 * Idle disabled mode: it allows actions, never reports ready to shoot and does nothing per action.
 * Creating it drops any current aim target, and leaving it hands the launcher to a
 * ReturnDefaultState in Init mode.
 */
using Evlemex.OccupyMars.AntiMeteorite.Data;
using System;

namespace Evlemex.OccupyMars.AntiMeteorite.Launcher
{
    public class DisableState : LauncherState
    {
        protected override bool IsValid => true;

        public override RocketLauncher.LauncherActionState Action => RocketLauncher.LauncherActionState.Disable;

        public override bool ActionAllowed => true;

        public override bool ReadyToShot => false;

        public DisableState(RocketLauncher launcher) : base(launcher)
        {
            if (launcher.AimTarget != null)
                launcher.RestAimTarget();
        }

        protected override void OnExit()
        {
            launcher.State = new ReturnDefaultState(launcher, ReturnDefaultState.DefaultState.Init);
        }

        protected override void OnAction(float deltaTime)
        {

        }
    }

}
