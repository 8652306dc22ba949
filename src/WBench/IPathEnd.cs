namespace WBench
{
    /// <summary>
    /// Listener of a path's ending points: told when the multimeter touches one.
    /// </summary>
    public interface IPathEnd
    {
        void OnMultimeterUse();
    }
}
