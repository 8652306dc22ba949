/// <summary>
/// The work tables a player can sit down at; counted by statistics and analytics when entered.
/// </summary>
public enum TableType
{
    Workbench,
    Chemlab
}
