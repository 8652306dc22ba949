/*
 * Vehicle panel UI: unload progress with a percentage and progress type, storage fill per
 * semi-truck type, visibility of the unload, progress and emergency unload panels, and a
 * VehicleReset reference.
 */
using Evlemex.OccupyMars.Rover;

public interface IVehiclePanelController
{
    void RefreshUnloadProgressPanel(float percentUnload, RoverPanelController.ProgressRoverNotification.ProgressType progressType);
    void fillStorage(Trailer.SemiTruckType type, float procentage);
    void SetUnloadQuestionPanelActive(bool active);
    void SetUnloadProgressPanelActive(bool active);
    void SetEmergencyUnloadQuestionPanelActive(bool active);
    VehicleReset VehicleReset { get; }

}
