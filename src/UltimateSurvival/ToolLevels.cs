namespace UltimateSurvival
{
    /// <summary>A hand tool's or detector's upgrade level.</summary>
    public enum ToolLevels
    {
        Level_1,
        Level_2,
        Level_3
    }
}
