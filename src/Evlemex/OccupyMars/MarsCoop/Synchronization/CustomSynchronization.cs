/*
 * Empty Mirror NetworkBehaviour base shared by custom synchronization components such as
 * BuildStepByStepSynchronization.
 */
using Mirror;
namespace Evlemex.OccupyMars.MarsCoop.Synchronization
{
    public class CustomSynchronization : NetworkBehaviour
    {
    }
}
