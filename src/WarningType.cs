/// <summary>
/// The suit warnings the warning panel starts and stops; none is skipped when all are listed.
/// </summary>
public enum WarningType
{
    none,
    energy,
    radiation,
    sleep,
    hunger,
    oxygen,
    thirst
}
