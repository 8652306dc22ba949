/*
 * The contract for one end of a draggable cable, tied to a Socket and a CableSystemFreeze cable.
 * Each end can reach its opposite end and attach or disable parent constraints on both ends. It
 * can connect to a power socket with or without the player drag condition, and it saves and loads
 * its state.
 */
using UnityEngine.Animations;
using UltimateSurvival;
using UltimateSurvival.Building;

public interface IDragCable {
    CableSystemFreeze Cable { get; set; }
    IDragCable GetOppositeCable();
    Socket Socket { get; }
    void OnInteract(PlayerEventHandler player);
    bool IsConnectedToPlayer { get; }
    void AttachConstraints(ParentConstraint _constraint, ParentConstraint _secondConstraint);
    void AttachOppositeConstraints(ParentConstraint _constraint, ParentConstraint _secondConstraint);
    bool ReadyToPickUp { get; set; }
    void DisableOppositeConstraints();
    void OnSave();
    /// <summary>
    /// Returns success and, through the out flag, whether loading still waits for a building ID.
    /// </summary>
    bool OnLoad(out bool waitingForBuildingID);
    void OnInteractEndIDragCable(PlayerEventHandler player);
    bool FoundPowerPlug(Socket socket, bool addNode = true, bool setDevicesConnection = true);
    bool FoundPlugWithoutPlayerDragCondition(Socket socket, bool addNode = true, bool setDevicesConnection = true);
    void ForceDisconnect();
    void IgnoreCollisionWithPlug();
    void SetStartInteractionTimeAsCurrent();
    void WakeUp();
    bool IsWaitingForBuildingID { get; set; }
    bool GetIsEnd();
}
