/*
 * Singleton registry that pairs meteor targets with rocket launchers. Each search scans targets in
 * list order and skips ones already aimed or inactive. It retires targets below minTargetY by
 * raising OnRemove and marking them aimed. For each remaining target it picks the nearest launcher
 * that has ammo, power, no target and a non-NoPower state, and assigns it only within
 * maxDistanceToShotTarget. distanceToTarget, launcherIndex and targetIndex are scratch fields
 * shared during one launcher search, and AddTarget starts a search immediately.
 */
using Evlemex.OccupyMars.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.AntiMeteorite.Launcher
{
    public class RocketTargetController : MonoSingleton<RocketTargetController>
    {
        /// <summary>
        /// Targets stay in this list after being aimed or retired; IsAimed is what keeps them out
        /// of later searches.
        /// </summary>
        public List<IRocketAimTarget> targets = new List<IRocketAimTarget>();
        public List<RocketLauncher> launchers = new List<RocketLauncher>();


        [SerializeField]
        public float maxDistanceToShotTarget = 1000;
        [SerializeField]
        public float minTargetY = 700;
        private float distanceToTarget = 1000;
        private int launcherIndex = -1;
        private int targetIndex = -1;

        public event Action OnAdd;
        public event Action OnRemove;

        void Awake()
        {
            // A second controller destroys its own GameObject, so only the registered instance
            // survives.
            if (IsInstanceExist())
                if (MonoSingleton<RocketTargetController>.Instance != this)
                    DestroyImmediate(gameObject);

            // Only logs a warning when the meteorite operator's starting height is below
            // minTargetY, because such targets would be retired as too low.
            if(WeatherEventSystem.Instance.MeteoriteOperator!=null)
                if (WeatherEventSystem.Instance.MeteoriteOperator.yMeteorFlyRestStartingPosition < minTargetY)
                    Debug.Log("meteors are spamming too low");
        }

        [ContextMenu("numberOfActiveTargets")]
        public int NumberOfActiveTargets()
        {
            // Counts targets still waiting for a launcher: active and not yet aimed.
            int cnt = 0;
            foreach (var target in targets)
                if (target.IsActive && !target.IsAimed)
                    cnt++;
            return cnt;
        }

        public void AddLauncher(RocketLauncher rocketLauncher)
        {
            launchers.Add(rocketLauncher);
        }

        public void RemoveLauncher(RocketLauncher rocketLauncher)
        {
            launchers.Remove(rocketLauncher);
        }


        public void FindTargetToDestroy() {
            // Nothing to pair when either list is empty.
            if (targets.Count < 1 || launchers.Count < 1)
                return;

            for (int i = 0; i < targets.Count; i++)
            {
                if (targets[i].IsAimed || !targets[i].IsActive) {
                    BetterDebug.Log("Rocket", "jest nacelowany lub nieaktywny target " + i);
                    continue;
                }
                if (IsTargetTooLow(targets[i].Transform.position.y))
                {
                    BetterDebug.Log("Rocket", "usuwa bo za niskodla tartetu " + i);
                    // DisableTarget only raises OnRemove; setting IsAimed afterwards is what stops
                    // later scans from retiring this target again.
                    DisableTarget();
                    targets[i].IsAimed = true;
                    continue;
                }
                CheckIsTargetEnoughClose(i);
            }
        }

        /// <summary>
        /// Same scan as the parameterless overload, with an extra log before and after each
        /// launcher search.
        /// </summary>
        public void FindTargetToDestroy(Data.IRocketLauncherSupply ammo)
        {
            if (targets.Count < 1 || launchers.Count < 1)
                return;
           
            for (int i = 0; i < targets.Count; i++)
            {
                if (targets[i].IsAimed || !targets[i].IsActive)
                {
                    BetterDebug.Log("Rocket", "jest nacelowany lub nieaktywny target " + i);
                    continue;
                }
                if (IsTargetTooLow(targets[i].Transform.position.y))
                {
                    BetterDebug.Log("Rocket", "usuwa bo za niskodla tartetu " + i);
                    DisableTarget();
                    targets[i].IsAimed = true;
                    continue;
                }
                BetterDebug.Log("Rocket", "szuka dla targetu " + i);
                
                  CheckIsTargetEnoughClose(i);
                BetterDebug.Log("Rocket", i + "target nie ma wolnych launcherów, albo jest za daleko");
                
            }
        }

        private bool CheckIsTargetEnoughClose(int indexCheckingTarget)
        {
            // Starts with distanceToTarget at maxDistanceToShotTarget, so only launchers strictly
            // closer than the limit can win.
            ResetIndex();
            for (int j= 0; j < launchers.Count; j++)
            {
                // A launcher is free only with ammo, no current target, power, and a state other
                // than NoPower.
                if(launchers[j].AmmoAmount<1 || launchers[j].AimTarget != null || !launchers[j].HasPower|| launchers[j].State.Action == RocketLauncher.LauncherActionState.NoPower)
                {
                    BetterDebug.Log("Rocket", "launcher " + j + "jest zajęty albo pusty" + indexCheckingTarget);
                    continue;
                }
                float distance = Vector3.Distance(launchers[j].transform.position, targets[indexCheckingTarget].Transform.position);

                // The strict comparison keeps the earlier launcher on a tie. With a limit of 1000,
                // launchers at 400 and 300 select the one at 300, while launchers at 1000 and 1200
                // leave distanceToTarget at 1000.
                if (distance < distanceToTarget)
                {
                    distanceToTarget = distance;
                    launcherIndex = j;
                    targetIndex = indexCheckingTarget;
                }
            }

            // When no launcher beat the limit, distanceToTarget still equals it, this test fails
            // and the -1 indices are never used.
            if (distanceToTarget < maxDistanceToShotTarget)
            {
                launchers[launcherIndex].AimTarget = targets[targetIndex].Transform;
                targets[targetIndex].IsAimed = true;
                BetterDebug.Log("Rocket", "wybiera launcher " + launcherIndex + "dla tartetu " + targetIndex);
                // Resetting after a hit clears the scratch state; after a miss it is cleared at
                // the start of the next call.
                ResetIndex();
                return true;
            }
            BetterDebug.Log("Rocket", indexCheckingTarget + "target  jest za daleko");
            return false;
        }

        private bool IsTargetTooLow(float yPosition)
        {
            return yPosition < minTargetY;
        }


        private void ResetIndex()
        {
            distanceToTarget = maxDistanceToShotTarget;
            launcherIndex = -1;
            targetIndex = -1;
        }

        /// <summary>
        /// A target already in the list is not added twice, but the search and OnAdd still run.
        /// </summary>
        public void AddTarget(IRocketAimTarget target)
        {
            if (!targets.Contains(target))
            {
                targets.Add(target);            
            }
            FindTargetToDestroy();
            OnAdd?.Invoke();
        }

        /// <summary>
        /// Raises OnRemove without touching the targets list; callers mark the target themselves.
        /// </summary>
        public void DisableTarget()
        {
            OnRemove?.Invoke();

        }


        public void RemoveTarget(IRocketAimTarget target)
        {
            if (targets.Contains(target))
            {
                targets.Remove(target);
            }
        }
    }
}
