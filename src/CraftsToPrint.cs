/// <summary>
/// The printer's list of printable crafts. The printer scripts import its members; none is called.
/// </summary>
public static class CraftsToPrint
{
}
