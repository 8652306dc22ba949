/*
 * Declares paired Initialize and Dispose calls for a cable system component.
 */
namespace Evlemex.OccupyMars.Scripts.CableSystem
{
    public interface IDisposableComponent
    {
        void Initialize();

        void Dispose();
    }
}
