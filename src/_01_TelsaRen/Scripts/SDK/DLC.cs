namespace _01_TelsaRen.Scripts.SDK
{
    /// <summary>The game's DLCs; a shop checks ownership of each by its store id (the value).</summary>
    public enum DLC : uint
    {
        DLC_Steam_ExclusiveSuit
    }
}
