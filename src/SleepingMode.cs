/// <summary>
/// Where the player sleeps: a bed, a chair (shorter sleep) or the rover's bed.
/// </summary>
public enum SleepingMode
{
    BED,
    CHAIR,
    ROVER_BED
}
