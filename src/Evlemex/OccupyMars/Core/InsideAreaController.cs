/*
 * Tracks which InsideArea the player is in, as reported by PlayerTriggerArea components, and
 * raises OnPlayerInTriggerChange after every enter or exit report. Entering overwrites the current
 * area, so the most recent entry wins. An exit clears the area only when no registered trigger
 * still refers to it.
 */
using System;
using System.Collections.Generic;

namespace Evlemex.OccupyMars.Core
{
    [Serializable]
    public class InsideAreaController
    {
        public delegate void triggerEnterEvent();

        InsideArea currentArea;

        List<PlayerTriggerArea> playerTriggersAreas = new List<PlayerTriggerArea>();

        public InsideArea CurrentArea { get { return currentArea; } }

        public List<PlayerTriggerArea> PlayerTriggersAreas { get { return playerTriggersAreas; } }

        public triggerEnterEvent OnPlayerInTriggerChange { get; set; }

        public bool PlayerInArea()
        {
            return currentArea != null;
        }

        public bool PlayerInArea(InsideArea area)
        {
            // With a null argument this returns true when the player is in no area.
            return currentArea == area;
        }

        public void PlayerEnterArea(InsideArea area)
        {
            currentArea = area;
            if (OnPlayerInTriggerChange != null)
            {
                OnPlayerInTriggerChange();
            }
           
        }

        public void PlayerExitArea(InsideArea area)
        {
            if (area == currentArea)
            {
                bool foundInCurrentTrigger = false;
                // A trigger reporting from OnCounterSetTo0 has already removed itself from this
                // list, so only other triggers over the same area keep it current.
                foreach (var playerTriggersArea in playerTriggersAreas)
                {
                    if (playerTriggersArea.CurrentInsideArea == area)
                    { 
                        foundInCurrentTrigger = true;
                        break;
                    }
                }

                if (foundInCurrentTrigger == false)
                {
                    currentArea = null;
                }
            }

            if (OnPlayerInTriggerChange != null)
            {
                OnPlayerInTriggerChange();
            }
        }

        public void ResetPlayerTriggerAreasCounter()
        {
            // Each trigger's count is zeroed and the list is emptied, but currentArea is left as
            // it was and no callback is raised.
            foreach (var playerTriggerArea in playerTriggersAreas)
            {
                playerTriggerArea.ResetCounter();
            }
            playerTriggersAreas.Clear();
        }
    }
}
