/*
 * Tracks the mount spots that must be worked with one tool before a part is free. Start collects
 * every child MountSpotWorkbench and initialises it with this controller. Init sets the needed
 * tool, refills the remaining list and shows or hides the spots. Each successful spot is removed
 * from the list and reported to the listener, and IsFinished reports when none are left.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WBench
{
    public class SpotControllerWorkbench : MonoBehaviour
    {
        public ISpot listener;

        public List<MountSpotWorkbench> spots;
        /// <summary>
        /// Spots still waiting to be done. Start creates it, so Init must not run before Start.
        /// </summary>
        public List<MountSpotWorkbench> currentSpots;

        public WorkbenchEnums.ToolType neededTool;

        private void Start()
        {
            spots = new List<MountSpotWorkbench>();
            GetComponentsInChildren<MountSpotWorkbench>(spots);

            foreach(MountSpotWorkbench spot in spots)
            {
                spot.Init(this);
            }

            currentSpots = new List<MountSpotWorkbench>();
            currentSpots.AddRange(spots);
        }

        public void Init(WorkbenchEnums.ToolType toolType)
        {
            neededTool = toolType;
            currentSpots.Clear();
            currentSpots.AddRange(spots);

            // Hand, or the enum's zero value, means no spot work is needed, so every spot is
            // hidden.
            if (toolType == WorkbenchEnums.ToolType.Hand || toolType == 0)
            {
                SpotActivation(false);
                return;
            }
            else
            {
                SpotActivation(true);
            }
        }

        public void SpotActivation(bool isActive)
        {
            foreach(MountSpotWorkbench spot in spots)
            {
                spot.SpotActivation(isActive);
            }
        }        

        public void OnProperSpotAction(MountSpotWorkbench spot)
        {
            var soundManager = UltimateSurvival.MonoSingleton<SoundManager>.Instance;
            // Indexes the clip array directly, so the array must hold at least 40 entries.
            soundManager.PlayClip(soundManager.toolsSounds, soundManager.toolsClips[39]);
            spot.SpotActivation(false);

            currentSpots.Remove(spot);
            listener.OnSpotFinished();
        }

        /// <summary>
        /// Returns true when the list is empty or null, and false otherwise.
        /// </summary>
        public bool IsFinished()
        {
            if (currentSpots != null)
            {
                if (currentSpots.Count <= 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return true;
        }
    }
}
