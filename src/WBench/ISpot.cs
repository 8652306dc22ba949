namespace WBench
{
    /// <summary>
    /// Listener of a part's spot controller: told when the spot work is finished.
    /// </summary>
    public interface ISpot
    {
        void OnSpotFinished();
    }
}
