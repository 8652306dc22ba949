namespace Evlemex.OccupyMars
{
    /// <summary>
    /// Sorting layers read by name (nameof), so each member is spelled as its layer.
    /// </summary>
    public enum Layer
    {
        UI
    }
}
