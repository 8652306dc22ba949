/*
 * Base of the launcher state machine. A state runs OnAction on every PerformAction tick while
 * IsValid holds. On the first tick where IsValid fails, it sets Terminated and calls OnExit once,
 * and each shown subclass assigns its successor to launcher.State there. Later ticks on a
 * terminated state do nothing.
 */
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.AntiMeteorite.Launcher
{
    public abstract class LauncherState
    {
        protected RocketLauncher launcher;
        public bool Terminated { get; private set; }
        public abstract RocketLauncher.LauncherActionState Action { get; }
        public abstract bool ActionAllowed { get; }
        public abstract bool ReadyToShot { get; }
        protected abstract bool IsValid { get; }

        public LauncherState(RocketLauncher launcher)
        {
            this.launcher = launcher;
            // Action is read here, before the subclass constructor body runs, so overrides must
            // not depend on fields that constructor sets.
            launcher.updateButtonInteraction?.Invoke(Action);
        }

        protected abstract void OnExit();
        protected abstract void OnAction(float deltaTime);

        public void PerformAction(float deltaTime)
        {
            if (Terminated)
                return;
            if (!IsValid)
            {
                Terminated = true;
                OnExit();
                return;
            }
            OnAction(deltaTime);
        }
    }
}
