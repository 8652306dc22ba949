namespace Evlemex.OccupyMars.ElecSubsSystem.Centrifuge
{
    /// <summary>
    /// Slot count of each centrifuge container: four input slots, one pipe output slot.
    /// </summary>
    public enum ContainerType
    {
        RecipeInstant = 1,
        Centrifuge = 4
    }
}
