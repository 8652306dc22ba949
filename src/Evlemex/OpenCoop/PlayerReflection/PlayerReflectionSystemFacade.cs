namespace Evlemex.OpenCoop.PlayerReflection
{
    /// <summary>
    /// The player reflection system as the networked objects receive it; they only keep it.
    /// </summary>
    public class PlayerReflectionSystemFacade : IPlayerReflectionSystemFacade
    {
    }
}
