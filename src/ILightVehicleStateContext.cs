/*
 * The context of a light vehicle state machine. It keys state objects by LightVehicleState, tracks
 * and changes the current state, and exposes vehicle queries and Do actions for the states to
 * invoke.
 */
using System.Collections.Generic;

public interface ILightVehicleStateContext : ILightVehicleReference
{
    Dictionary<LightVehicleStateAbstract.LightVehicleState, LightVehicleStateAbstract> States { get; }
    LightVehicleStateAbstract CurrentState { get; set; }
    LightVehicleStateAbstract.ObjectsArray[] GameObjectSetsToEnable { get; }

    /// <summary>
    /// Takes the state as a plain int rather than a LightVehicleState.
    /// </summary>
    void SetStateOnLoad(int state);
    void ChangeState();
    bool IsDriving();
    bool VehicleAttached();
    bool ResourcesAttached();
    bool CanAnotherVehicleBeAttached();
    /// <summary>
    /// The flag tells the handler whether the change comes from loading.
    /// </summary>
    void OnAttachedVehicleChanged(bool isCalledFromLoad);
    LightVehicleReferencesHolder GetReferencesHolder();
    void DoDrop();
    void DoEmergencyDrop();
    void DoAttachToAnotherVehicle(LightVehicleEnabler attachToSpecifiedVehicle);
    void DoVehicleUpdate();
    void DoEnableVehicle();
    void DoDisableVehicle();
    void DoBreakVehicle();
}
