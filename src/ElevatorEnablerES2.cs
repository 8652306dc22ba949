/// <summary>
/// Save snapshot of one elevator: floor index, circuit board health percent, and whether the player
/// rides it, copied from live objects by the second constructor.
/// </summary>
[System.Serializable]
public class ElevatorEnablerES2
{
    public int currentFloor;
    public float curcuitBoardHealth;
    public bool isPlayerInside;

    public ElevatorEnablerES2() { }

    public ElevatorEnablerES2(ElevatorEnabler enabler, Evlemex.OccupyMars.CircuitBoardController.ElevatorBoardController boardController)
    {
        currentFloor = enabler.FloorIndex;
        curcuitBoardHealth = boardController.structureHPPercent;
        isPlayerInside = enabler.IsPlayerInside;
    }
}
