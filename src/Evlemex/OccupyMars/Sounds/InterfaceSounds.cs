namespace Evlemex.OccupyMars.Sounds
{
    /// <summary>
    /// Positions in SoundManager.interfaceClips. Item interactions (pickups, plants) share clip 5.
    /// </summary>
    public enum InterfaceSounds
    {
        InteractItemPlant = 5
    }
}
