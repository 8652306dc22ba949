/*
 * Declares one callback, OnPlanted, for reacting to a planting.
 */
namespace Evlemex.OccupyMars.PlantSystem
{
    public interface IPlanter
    {
        void OnPlanted();
    }
}
