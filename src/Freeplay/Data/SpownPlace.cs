/*
 * Seven place values as plain enum members, Inventory as zero through WaterTank as six.
 */
namespace Freeplay.Data
{
    public enum SpownPlace
    {
        Inventory,
        Hotbar,
        Terrain,
        Battery,
        Helmet,
        OxygenTank,
        WaterTank
    }
}
