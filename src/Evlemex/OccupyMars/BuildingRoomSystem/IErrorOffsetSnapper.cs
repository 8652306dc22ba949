/*
 * Holds settable position and rotation error offsets, both as floats.
 */
namespace Evlemex.OccupyMars.BuildingRoomSystem
{
    public interface IErrorOffsetSnapper
    {
        float PositionOffsetError { get; set; }
        float RotationOffsetError { get; set; }
    }
}
