/*
 * Building grid footprints listed largest first, so _3x3 is zero and _1x1 is two.
 */
namespace Evlemex.OccupyMars.Building
{
    public enum GridSizes
    {
        _3x3,
        _2x2,
        _1x1
    }
}
