/*
 * Declares sync requests for coop components, each addressed by an int component id: pausing or
 * resuming incoming changes, sending a full state, one parameter or one value, and requesting each
 * of these. Initialized reports readiness.
 */
namespace Evlemex.OccupyMars.MarsCoop.Synchronization
{
    /// <summary>
    /// This interface is designed to make syncronized componets
    /// </summary>
    public interface ISynchronizer
    {
        bool Initialized { get; }

        void StopReceivingChangesRequest(int componentId);

        void ResumeReceivingChangesRequest(int componentId);

        void SendStateSynchronizeRequest(int componentId, NetworkParameter[] parameters);

        void SendParameterSynchronizeRequest(int componentId, NetworkParameter parameter);

        /// <summary>
        /// Omitted arguments become "noName" and index 0, the same defaults GetValueRequest uses.
        /// </summary>
        void SendValueSynchronizeRequest(int componentId, NetworkValue value, string parameterName = "noName", int valueIndex = 0);

        void GetStateRequest(int componentId);

        void GetParameterRequest(int componentId, string parameterName);

        void GetValueRequest(int componentId, string parameterName = "noName", int valueIndex = 0);
    }
}
