/*
 * One-shot timer for the launch phase. It adds frame time until LaunchTime is exceeded, then fires
 * OnLaunchEnd, drops all subscribers so they cannot fire twice, and removes this component from
 * its GameObject.
 */
using System;
using UnityEngine;

namespace Evlemex.OccupyMars.AntiMeteorite.Launcher.Rockets
{
    public class RocketLaunchAligner : MonoBehaviour
    {
        public float LaunchTime { get; set; }
        private float passedLaunchTime;
        private Action onLaunchEnd;
        public event Action OnLaunchEnd {
            add => onLaunchEnd += value;
            remove => onLaunchEnd -= value;
        }

        void Update()
        {
            passedLaunchTime += Time.deltaTime;

            if (passedLaunchTime > LaunchTime)
            {
                onLaunchEnd?.Invoke();
                onLaunchEnd = null;
                Destroy(this);
            }
        }
    }
}
