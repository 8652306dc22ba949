/// <summary>
/// Three socket states with explicit values; None is 0, which is the default of an unassigned
/// field.
/// </summary>
public enum PlugSocketStatus
{
	None = 0,
	Broken = 1,
	Work = 2
}
