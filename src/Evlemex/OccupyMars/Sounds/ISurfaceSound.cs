/*
 * Returns the int sound id for a surface.
 */
namespace Evlemex.OccupyMars.Sounds
{
    public interface ISurfaceSound
    {
        int GetSoundId();
    }
}
