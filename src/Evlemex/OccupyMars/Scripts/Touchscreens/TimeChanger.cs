/*
 * Static helpers that freeze game time by setting Time.timeScale to 0 and restore normal speed by
 * setting it to 1.
 */
using UnityEngine;

namespace Evlemex.OccupyMars.Scripts.Touchscreens
{
    public class TimeChanger
    {
        public static void PauseTime()
        {
            Time.timeScale = 0;
        }
        
        public static void ResumeTime()
        {
            Time.timeScale = 1;
        }
    }
}
