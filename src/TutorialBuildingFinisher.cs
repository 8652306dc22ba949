/*
 * On Start, puts a tutorial building straight into a finished, placed state. It marks the piece
 * Placed, fills its build steps to maximum, and resets any battery output, single power device and
 * power distribution values found on the same object.
 */
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;
using Pyramid.States;

public class TutorialBuildingFinisher : MonoBehaviour
{
    BuildStepByStep stepByStep;
    void Start()
    {
        GetComponent<BuildingPiece>().SetState(PieceState.Placed, false, false);

        // The BuildStepByStep Start is run directly so it is set up before setToMax and
        // CheckIfFinished, since Unity gives no order among the components' own Start calls.
        stepByStep = GetComponent<BuildStepByStep>();
        stepByStep.Start();
        stepByStep.setToMax();
        stepByStep.CheckIfFinished(false);
        if (GetComponent<BatteryContainer>())
        {
            GetComponent<BatteryContainer>().valuePowerOut = 0;
        }
        if (GetComponent<SinglePowerDevice>())
        {
            GetComponent<SinglePowerDevice>().OnEnable();
        }
        if (GetComponent<PowerContainer>())
        {
            var x = GetComponent<PowerContainer>();
            // Zeroes each distribution entry in place, keeping the list length.
            for (int i = 0; i < x.valueDistribution.Count; i++)
            {
                x.valueDistribution[i] = 0;
            }
            
        }
    }
}
