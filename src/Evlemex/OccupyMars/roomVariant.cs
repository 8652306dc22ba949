namespace Evlemex.OccupyMars
{
    /// <summary>
    /// A living room's colour variant. The value is the index of the room's material (a room saves
    /// and restores it as that index); LivingRoomChangeRoomVariant objects show for one value.
    /// </summary>
    public enum roomVariant
    {
    }
}
