/*
 * Declares a region's radiation amount and damage type, plus assigning and unassigning the region.
 */
namespace Evlemex.OccupyMars.Radiation
{
    public interface IRadiationRegion
    {
        float GetRadiation();

        RadiationDamage GetRadiationType();

        void AssignRegion();

        void UnAssignRegion();
    }
}
