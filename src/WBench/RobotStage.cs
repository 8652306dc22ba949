namespace WBench
{
    /// <summary>
    /// Where the upgrade robot is: idle at its default spot, going to the target, idle at the
    /// target, going back.
    /// </summary>
    public enum RobotStage
    {
        IdleDefault,
        ToTarget,
        IdleTarget,
        ToDefault
    }
}
