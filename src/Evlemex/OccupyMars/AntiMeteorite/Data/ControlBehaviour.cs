/*
 * Two control modes, Base as zero and Custom as one, used as a rocket supply's ControlType.
 */
namespace Evlemex.OccupyMars.AntiMeteorite.Data
{
    public enum ControlBehaviour
    {
        Base,
        Custom
    }
}
