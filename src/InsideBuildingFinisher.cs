/*
 * Reparents a building piece under a target transform and marks it placed. A tenth of a second
 * later, it completes the piece's step-by-step construction.
 */
using UnityEngine;
using UltimateSurvival.Building;

public class InsideBuildingFinisher : MonoBehaviour
{
    [SerializeField]
    private Transform TergetParent;
    [SerializeField]
    private BuildingPiece buildingToFinish;

    private BuildStepByStep stepByStep;
    void Start()
    {
        buildingToFinish.transform.SetParent(TergetParent);
        buildingToFinish.SetState(PieceState.Placed, false, false);
        stepByStep = buildingToFinish.transform.GetComponent<BuildStepByStep>();
        // Invoke finds the method by its name string, so Finish must keep this exact name.
        Invoke("Finish", 0.1f);
    }

    private void Finish()
    {
        stepByStep.Start();
        stepByStep.setToMax();
        stepByStep.CheckIfFinished(false);
    }
}
