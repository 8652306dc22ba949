/// <summary>
/// What a cable, pipe, plug or tank carries. All is 0 (a tech-tree recipe's "0 for all"); the
/// values are saved as ints (tank and container snapshots), so their order is kept.
/// Undef is a pipe or tank that has no substance yet; None is counted as "Und" by the statistics.
/// </summary>
public enum SubstanceType
{
    All,
    Power,
    Water,
    Oxygen,
    Methane,
    Undef,
    None
}
