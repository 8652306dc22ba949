/*
 * Completes a building piece's construction immediately at start and hides the first child of each
 * room socket. After 0.3 seconds, it zeroes the piece's day and night power values when it is
 * marked self-sufficient.
 */
using UnityEngine;
using UltimateSurvival.Building;
using Evlemex.OccupyMars.ElecSubsSystem.Electricity;

public class OutsideBuildingFinisher : MonoBehaviour
{
    [SerializeField]
    private bool isPowerSelfSufficient;
    [SerializeField]
    private BuildingPiece buildingToFinish;

    private BuildStepByStep stepByStep;

    void Start()
    {
        buildingToFinish.SetState(PieceState.Placed, false, false);
        stepByStep = buildingToFinish.transform.GetComponent<BuildStepByStep>();
        stepByStep.Start();
        stepByStep.setToMax();
        stepByStep.CheckIfFinished(false);

        // Each socket needs at least one child, since GetChild(0) is called without a check.
        foreach (var socket in buildingToFinish.transform.GetComponent<PieceParameters>().RoomHandler.Sockets)
            socket.transform.GetChild(0).gameObject.SetActive(false);

        Invoke("SetupPower", 0.3f);
    }

    private void SetupPower()
    {
        // When the flag is off, the device keeps whatever day and night values it already has.
        if (isPowerSelfSufficient)
        {
            var device = buildingToFinish.transform.GetComponent<SinglePowerDevice>();

            device.SetValuePerHourDay(0);
            device.SetValuePerHourNight(0);
        }
    }
}
