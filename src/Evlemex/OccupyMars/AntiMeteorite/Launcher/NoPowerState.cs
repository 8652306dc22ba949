/*
 * Holds the launcher while it has no power, reporting NoPower and disallowing actions. When power
 * returns, IsValid fails and control goes to ReturnDefaultState, which swings the aimers back
 * before idling.
 */
namespace Evlemex.OccupyMars.AntiMeteorite.Launcher
{
    public class NoPowerState : LauncherState
    {
        protected override bool IsValid => !launcher.HasPower;

        public override RocketLauncher.LauncherActionState Action => RocketLauncher.LauncherActionState.NoPower;

        public override bool ActionAllowed => false;

        public override bool ReadyToShot => false;

        public NoPowerState(RocketLauncher launcher) : base(launcher)
        {
            // With the target cleared, RocketTargetController counts this launcher as free again
            // once it has power and its state is no longer NoPower.
            launcher.AimTarget = null;
        }

        protected override void OnExit()
        {
            launcher.State = new ReturnDefaultState(launcher);
        }

        protected override void OnAction(float deltaTime)
        {
        }
    }
}
