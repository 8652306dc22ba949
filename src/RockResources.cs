/// <summary>
/// The resource a rock holds. Saved and sent as an int and used as an index into per-resource
/// slots (five of them), so the order is kept. None stands for silicon.
/// </summary>
public enum RockResources
{
    None,
    Iron,
    Calcium,
    Aluminium,
    Uranium
}
