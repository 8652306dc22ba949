/*
 * Drives every aimer back toward its default rotation on each tick, with the supplier active,
 * until all aimers report aligned. It then hands over to InitState without re-capturing defaults,
 * or to DisableState, as chosen at construction.
 */
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.AntiMeteorite.Launcher
{
    public class ReturnDefaultState: LauncherState
    {
        /// <summary>
        /// aimersAligned starts at 0, so the state runs at least one tick. With no aimers, 0 equals
        /// Length and it exits on the first tick.
        /// </summary>
        protected override bool IsValid => aimersAligned != launcher.Aimers.Length;
        public override RocketLauncher.LauncherActionState Action => RocketLauncher.LauncherActionState.Default;

        public override bool ActionAllowed => true;

        public override bool ReadyToShot => false;

        private DefaultState defaultState;
        public enum DefaultState { Init, Suppliement };

        public ReturnDefaultState(RocketLauncher launcher, DefaultState defaultStateToReturn = DefaultState.Init) : base(launcher)
        {
            Debug.Log("init state"+defaultStateToReturn);
            defaultState = defaultStateToReturn;
            launcher.Supplier.Activate();
        }

        protected override void OnExit()
        {
            if (defaultState == DefaultState.Init)
            {
                // false keeps the default rotations captured when the launcher first entered
                // InitState.
                launcher.State = new InitState(launcher,false);
            }
            else if (defaultState == DefaultState.Suppliement)
            {
                launcher.State = new DisableState(launcher);
            }
        }

        int aimersAligned;
        protected override void OnAction(float deltaTime)
        {
            // Counted afresh each tick, so an aimer that drifts out of alignment stops counting.
            aimersAligned = 0;
            for (int i = 0; i < launcher.Aimers.Length; i++)
            {
                launcher.Aimers[i].AimToDefault();
                if (launcher.Aimers[i].AlignedToDefault)
                    aimersAligned++;
            }
            // Pistols are aligned after the aimers have moved this tick.
            launcher.AlignPistols();
        }
    }
}
