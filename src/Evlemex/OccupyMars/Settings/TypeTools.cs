namespace Evlemex.OccupyMars.Settings
{
    /// <summary>
    /// How a tool is held, which picks the player's animator layers.
    /// </summary>
    public enum TypeTools
    {
        OneHand,
        TwoHand
    }
}
