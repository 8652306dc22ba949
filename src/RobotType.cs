/// <summary>
/// The kind of robot a task order is sent for.
/// </summary>
public enum RobotType
{
    None,
    Spotty
}
