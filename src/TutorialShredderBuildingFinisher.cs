/*
 * On Start, forces a building piece into the Placed state and runs its BuildStepByStep start and
 * finish check by hand.
 */
using UltimateSurvival;
using UltimateSurvival.Building;
using UnityEngine;

public class TutorialShredderBuildingFinisher : MonoBehaviour
{
    [SerializeField]
    private bool isPowerSelfSufficient;
    [SerializeField]
    private BuildingPiece buildingToFinish;

    BuildStepByStep stepByStep;

    void Start()
    {
        buildingToFinish.SetState(PieceState.Placed, false, false);
        stepByStep = buildingToFinish.transform.GetComponent<BuildStepByStep>();
        stepByStep.Start();
        stepByStep.CheckIfFinished(false);      
    }
}
