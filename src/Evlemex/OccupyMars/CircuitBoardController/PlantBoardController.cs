/*
 * When the board is broken or missing, resets the target values of every existing status panel
 * segment to 0. A working, installed board changes nothing, so the zeroed targets stay until
 * changed elsewhere.
 */
using Evlemex.OccupyMars.PlantSystem;
using UnityEngine;

namespace Evlemex.OccupyMars.CircuitBoardController
{
    public class PlantBoardController : ChangePanelBoardController
    {
        public StatusPanel statusPanel;

        protected override void SetBoardState()
        {
            base.SetBoardState();
            if (!isBroken)
            {
                if (!isInstalled)
                {
                    if (statusPanel)
                    {
                        // Checks segments 0 to 3. Each segment that exists is made active, and
                        // nitrogen, power, soil and water are selected in turn and set to 0. The
                        // panel is left on the last existing segment with Water selected.
                        for (int i = 0; i < 4; i++)
                        {
                            if (statusPanel.chceckIsExist(i))
                            {
                                statusPanel.SetActiveSegment(i);
                                statusPanel.selectedParam = SelectedParam.Nitrogen;
                                statusPanel.modifyTargetValue(0);
                                statusPanel.selectedParam = SelectedParam.Power;
                                statusPanel.modifyTargetValue(0);
                                statusPanel.selectedParam = SelectedParam.Soil;
                                statusPanel.modifyTargetValue(0);
                                statusPanel.selectedParam = SelectedParam.Water;
                                statusPanel.modifyTargetValue(0);
                            }
                        }
                    }
                }
            }
            else
            {
                // A broken board gets the same reset whether or not it is installed.
                if (statusPanel)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (statusPanel.chceckIsExist(i))
                        {
                            statusPanel.SetActiveSegment(i);
                            statusPanel.selectedParam = SelectedParam.Nitrogen;
                            statusPanel.modifyTargetValue(0);
                            statusPanel.selectedParam = SelectedParam.Power;
                            statusPanel.modifyTargetValue(0);
                            statusPanel.selectedParam = SelectedParam.Soil;
                            statusPanel.modifyTargetValue(0);
                            statusPanel.selectedParam = SelectedParam.Water;
                            statusPanel.modifyTargetValue(0);
                        }                        
                    }
                }
            }
        }
    }
}
