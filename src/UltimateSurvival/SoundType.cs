namespace UltimateSurvival
{
    /// <summary>The kinds of sound a surface or a tool plays.</summary>
    public enum SoundType
    {
        Footstep,
        Welder,
        HandDrill,
        Grinder
    }
}
