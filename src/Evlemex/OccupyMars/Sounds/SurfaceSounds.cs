namespace Evlemex.OccupyMars.Sounds
{
    /// <summary>
    /// Surface sound ids that ISurfaceSound.GetSoundId reports. 5 is the plain ground id that
    /// GroundSound reports.
    /// </summary>
    public enum SurfaceSounds
    {
        GravelHeavy = 5
    }
}
