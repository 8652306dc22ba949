/// <summary>
/// The suits the player can wear. Saved and sent as an int and used as an index into per-suit
/// model lists, so the order is kept; A12 (0) is the fallback suit.
/// </summary>
public enum SuitProfile
{
    A12,
    B12,
    X15,
    Heavy
}
