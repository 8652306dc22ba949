namespace Evlemex.OccupyMars.RecipeSystem
{
    /// <summary>
    /// Home of the recipe system's shared definitions, imported statically by the devices that
    /// process recipes. None of its members are used yet.
    /// </summary>
    public static class RecipeDataBase
    {
    }
}
