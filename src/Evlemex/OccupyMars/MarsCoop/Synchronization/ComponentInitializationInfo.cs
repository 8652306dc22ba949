/*
 * Pairs a component's declared parameters with its index in the synchronizer's component array,
 * which GameObjectSynchronizer collects and passes to the container's InitializeServer.
 */
using System.Collections.Generic;
using Mirror;

namespace Evlemex.OccupyMars.MarsCoop.Synchronization
{
    public readonly struct ComponentInitializationInfo
    {
        public readonly int ComponentIndex;
        public readonly List<DeclaredParameter> DeclaredParameters;

        public ComponentInitializationInfo(List<DeclaredParameter> declaredParameters, int componentIndex)
        {
            ComponentIndex = componentIndex;
            DeclaredParameters = declaredParameters;
        }
    }
}
