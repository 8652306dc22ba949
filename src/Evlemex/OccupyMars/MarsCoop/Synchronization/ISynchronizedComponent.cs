/*
 * Contract driven by GameObjectSynchronizer, which gathers declared parameters, calls Initialize
 * with an index, and routes incoming changes to the Receive methods. DeInitialize and Receive*
 * have empty default bodies, reachable through the interface-typed array.
 */
using System.Collections.Generic;

namespace Evlemex.OccupyMars.MarsCoop.Synchronization
{
    public interface ISynchronizedComponent
    {
        public ISynchronizer Synchronizer { get; set; }
        public int ComponentId { get; set; }
        
        public List<DeclaredParameter> GetDeclaredParameters();

        public void Initialize(ISynchronizer synchronizer, int componentId, bool serverInitializeByYou);

        public void DeInitialize() { }

        public void ReceiveUpdatedState(NetworkParameter[] stateParameters) { }
        public void ReceiveUpdatedParameter(NetworkParameter parameter) { }
        public void ReceiveUpdatedValue(NetworkValue value, string parameterName, int valueIndex) { }
    }
}
