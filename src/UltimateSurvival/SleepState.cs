namespace UltimateSurvival
{
    /// <summary>Whether the player is asleep (ProceedSleep) or awake.</summary>
    public enum SleepState
    {
        Sleep,
        Awake
    }
}
