/*
 * Empty contract for the player reflection facade; it declares no members.
 */
namespace Evlemex.OpenCoop.PlayerReflection
{
    public interface IPlayerReflectionSystemFacade
    {
    }
}
