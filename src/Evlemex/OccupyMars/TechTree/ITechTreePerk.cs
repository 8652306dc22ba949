/*
 * Takes a float value and returns it with perks applied.
 */
namespace Evlemex.OccupyMars.TechTree
{
    public interface ITechTreePerk
    {
        float ApplyPerks(float value);
    }
}
