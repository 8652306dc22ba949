namespace WBench
{
    /// <summary>
    /// Owner of a holder spot: told when an item is put in the spot or taken out.
    /// </summary>
    public interface IHolder
    {
        void OnSpotTaken(HolderSpot spot);
        void OnSpotReleased(HolderSpot spot);
    }
}
