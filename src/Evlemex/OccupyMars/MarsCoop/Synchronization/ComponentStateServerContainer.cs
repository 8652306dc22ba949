/*
 * Keeps the server's copy of each synchronized component's state for one networked object and
 * relays changes between clients through Mirror. A client first calls InitializeServer, which
 * sends the component layout to the server. The first layout accepted builds the state dictionary,
 * and every later command looks components up in it. Change commands write the new data into the
 * stored state, then send it either to all clients with a ClientRpc or, when some connections have
 * opted out, only to the remaining ones with TargetRpcs. Query commands answer only the asking
 * connection, and every client-side handler forwards to the GameObjectSynchronizer on the same
 * object.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;

namespace Evlemex.OccupyMars.MarsCoop.Synchronization
{
    /// <summary>
    /// RequireComponent guarantees the GameObjectSynchronizer that Awake fetches and that every
    /// client-side handler calls into.
    /// </summary>
    [RequireComponent(typeof(GameObjectSynchronizer))]
    public class ComponentStateServerContainer : NetworkBehaviour
    {
        private GameObjectSynchronizer synchronizer;
        /// <summary>
        /// SyncVar so clients can read Initialized; it is only set on the server, after the first
        /// initialization has gone through.
        /// </summary>
        [SyncVar] private bool initialized = false;
        private bool gotInitializeRequest = false;
        /// <summary>
        /// Keyed by component index, and null until CmdServerInitialize runs, so every lookup
        /// command depends on initialization having happened first.
        /// </summary>
        private Dictionary<int, ServerStoredComponentState> componentStatesDict;


        public bool Initialized
        {
            get { return initialized; }
        }

        private void Awake()
        {
            synchronizer = GetComponent<GameObjectSynchronizer>();
        }

        /// <summary>
        /// On a miss the error is broadcast to all clients, not just the caller, and false is
        /// returned so the calling command can stop early.
        /// </summary>
        [Server]
        private bool TryGetState(int componentId, out ServerStoredComponentState state)
        {
            if (!componentStatesDict.TryGetValue(componentId, out state))
            {
                RpcReturnError($"Wrong component id: {componentId}", componentId);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Chains the component lookup and the parameter lookup; each failure has already reported
        /// its own error by RPC before false is returned, and wrapper is left null when the
        /// component itself is missing.
        /// </summary>
        [Server]
        private bool TryGetStateParameter(int componentId, string parameterName, out NetworkParameterWrapper wrapper, out ServerStoredComponentState state)
        {
            if (!TryGetState(componentId, out state))
            {
                wrapper = null;
                return false;
            }
            
            if (!state.TryGetParameter(parameterName, out wrapper))
            {
                RpcReturnError("Wrong parameter name: " + parameterName, componentId);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Client-side entry point; it reads the local player's netId, so a local player must
        /// exist, and passes that id along so clients can be told who initialized the object.
        /// </summary>
        public void InitializeServer(List<ComponentInitializationInfo> initializationInfos)
        {
            CmdServerInitialize(initializationInfos, NetworkClient.localPlayer.netId);
        }

        /// <summary>
        /// requiresAuthority = false lets any client run this; Mirror fills in sender with the
        /// calling connection.
        /// </summary>
        [Command(requiresAuthority = false)]
        public void CmdServerInitialize(List<ComponentInitializationInfo> initializationInfos, uint senderId, NetworkConnectionToClient sender = null)
        {
            // The first initializer wins: later requests are ignored without any reply.
            if (initialized)
            {
                return;
            }

            componentStatesDict = new Dictionary<int, ServerStoredComponentState>();
            
            foreach (var initializationInfo in initializationInfos)
            {
                // Dictionary.Add throws on a duplicate ComponentIndex, which ends the command
                // before initialized is set, so the container stays uninitialized in that case.
                componentStatesDict.Add(initializationInfo.ComponentIndex, 
                    new ServerStoredComponentState(initializationInfo.ComponentIndex, 
                      initializationInfo.DeclaredParameters, true));
            }
            
            // Only the initiating connection gets this confirmation, with a null componentId
            // because it concerns the whole object; the following RPC tells every client which
            // player initialized it.
            TargetRpcReturnMessage(sender, gameObject.name + " Server container initialized by you", null);
            RpcGameObjectInitialized(senderId);
            // Set last, so Initialized only turns true after the dictionary is fully built and
            // both notifications are queued.
            initialized = true;
        }

        /// <summary>
        /// Takes the caller's connection out of this component's opt-out set so the targeted path
        /// includes it again, then reports the returned flag to that connection only.
        /// </summary>
        [Command(requiresAuthority = false)]
        public void CmdResumeReceivingChanges(int componentId, uint senderId, NetworkConnectionToClient connectionToClient = null)
        {
            if (!TryGetState(componentId, out var state))
            {
                return;
            }

            // Without a connection there is nothing to add to or remove from the opt-out set and
            // no one to answer, so the failure is broadcast instead.
            if (connectionToClient == null)
            {
                RpcReturnError($"{senderId} tried to resume listening to changes, but connection to client was null.", componentId);
                return;
            }
            
            var result = state.RemoveNotReceivingSync(connectionToClient);
            TargetRpcReturnMessage(connectionToClient, 
                $"Resumed listening to changes, connection id: {connectionToClient.connectionId}, Successful: {result}", 
                componentId);
        }
        
        [Command(requiresAuthority = false)]
        public void CmdStopReceivingChanges(int componentId, uint senderId, NetworkConnectionToClient connectionToClient = null)
        {
            if (!TryGetState(componentId, out var state))
            {
                return;
            }

            if (connectionToClient == null)
            {
                RpcReturnError($"{senderId} tried to stop listening to changes, but connection to client was null.", componentId);
                return;
            }

            // Opting out is tracked per connection on this single component's state; other
            // components on the object are unaffected.
            var result = state.AddNotReceivingSync(connectionToClient);
            TargetRpcReturnMessage(connectionToClient, 
                $"Stopped listening to changes, connection id: {connectionToClient.connectionId}, Successful: {result}", 
                componentId);
        }

        /// <summary>
        /// Updates one value slot of a named parameter, then propagates just that slot; valueIndex
        /// is handed to the wrapper as received.
        /// </summary>
        [Command(requiresAuthority = false)]
        public void CmdSynchronizeValue(int componentId, NetworkValue newValue, string parameterName, int valueIndex, uint senderId)
        {
            if (!TryGetStateParameter(componentId, parameterName, out var wrapper, out var state))
            {
                RpcReturnError("Wrong parameter name: " + parameterName, componentId);
                return;
            }
            
            // update
            wrapper.UpdateValue(valueIndex, newValue);
            
            // sync
            if (state.EveryoneReceivesSync)
            {
                // Broadcast path: every client gets it, and RpcValueUpdated drops it on the client
                // whose local player sent the change.
                RpcValueUpdated(componentId, newValue, parameterName, valueIndex, senderId);
            }
            else
            {
                // every not ignoring connection
                foreach (var connection in NetworkServer.connections.Values)
                {
                    // Targeted path, taken once any connection has opted out; there is no sender
                    // filter here, so the sender's own connection also receives the value unless
                    // it has opted out.
                    if (state.ShouldReceiveSync(connection))
                    {
                        TargetRpcGetValue(connection, senderId, componentId, parameterName, valueIndex, newValue);
                    }
                }
            }
        }

        /// <summary>
        /// Replaces all values of one parameter, found by the name carried inside networkParameter,
        /// then propagates the whole parameter, choosing between broadcast and targeted sending as
        /// CmdSynchronizeValue does.
        /// </summary>
        [Command(requiresAuthority = false)]
        public void CmdSynchronizeParameter(int componentId, NetworkParameter networkParameter, uint senderId)
        {
            if (!TryGetStateParameter(componentId, networkParameter.ParameterName, out var wrapper, out var state))
            {
                RpcReturnError("Wrong parameter name: " + networkParameter.ParameterName, componentId);
                return;
            }
            
            // update
            wrapper.UpdateParameter(networkParameter.Values);
            
            // sync
            if (state.EveryoneReceivesSync)
            {
                RpcParameterUpdated(componentId, networkParameter, senderId);
            }
            else
            {
                // every not ignoring connection
                foreach (var keyValuePair in NetworkServer.connections)
                {
                    if (state.ShouldReceiveSync(keyValuePair.Value))
                    {
                        TargetRpcGetParameter(keyValuePair.Value, senderId, componentId, networkParameter);
                    }
                }
            }
        }

        /// <summary>
        /// Applies a batch of parameters to one component in a single call and forwards the same
        /// array; only the component id is checked here, while handling of the individual
        /// parameters is left to state.UpdateParameters.
        /// </summary>
        [Command(requiresAuthority = false)]
        public void CmdSynchronizeState(int componentId, NetworkParameter[] stateParameters, uint senderId)
        {
            if (!TryGetState(componentId, out var state))
            {
                return;
            }
            
            // update
            state.UpdateParameters(stateParameters);
            
            // sync
            if (state.EveryoneReceivesSync)
            {
                RpcStateUpdated(componentId, stateParameters, senderId);
            }
            else
            {
                // every not ignoring connection
                foreach (var connection in NetworkServer.connections)
                {
                    if (state.ShouldReceiveSync(connection.Value))
                    {
                        TargetRpcGetState(connection.Value, senderId, componentId, stateParameters);
                    }
                }
            }
        }

        /// <summary>
        /// Debug query that answers only the caller, with the stored parameters plus a string of
        /// the opted-out connections.
        /// </summary>
        [Command(requiresAuthority = false)]
        public void CmdDebugGetState(int componentId, NetworkConnectionToClient connectionToClient = null)
        {
            if (!TryGetState(componentId, out var state))
            {
                // A missing component is answered with null parameters and an empty string, in
                // addition to the error that TryGetState has already broadcast.
                TargetRpcDebugGetState(connectionToClient, componentId, null, "");
                return;
            }
            
            TargetRpcDebugGetState(connectionToClient, componentId, state.GetParametersArray(), state.GetIgnoredConnectionsString());
        }
        
        [Command(requiresAuthority = false)]
        public void CmdGetState(int componentId, uint senderId, NetworkConnectionToClient connectionToClient = null)
        {
            if (!TryGetState(componentId, out var state))
            {
                return;
            }
            
            // Pull request for the full stored state; the reply goes only to the asking connection
            // and carries senderId back unchanged.
            TargetRpcGetState(connectionToClient, senderId, componentId, state.GetParametersArray());
        }
        
        [Command(requiresAuthority = false)]
        public void CmdGetParameter(int componentId, uint senderId, string parameterName, NetworkConnectionToClient connectionToClient = null)
        {
            if (!TryGetStateParameter(componentId, parameterName, out var wrapper, out var state))
            {
                // The caller gets a targeted error here on top of the broadcast errors already
                // sent by the lookup.
                TargetRpcReturnError(connectionToClient, "Wrong parameter name: " + parameterName, componentId);
                return;
            }

            TargetRpcGetParameter(connectionToClient, senderId, componentId, wrapper.GetNetworkParameter());
        }
        
        [Command(requiresAuthority = false)]
        public void CmdGetValue(int componentId, uint senderId, string parameterName, int valueIndex, NetworkConnectionToClient connectionToClient = null)
        {
            if (!TryGetStateParameter(componentId, parameterName, out var wrapper, out var state))
            {
                TargetRpcReturnError(connectionToClient, "Wrong parameter name: " + parameterName, componentId);
                return;
            }
            
            // Reads the stored value at valueIndex and replies only to the caller.
            TargetRpcGetValue(connectionToClient, senderId, componentId, parameterName, valueIndex, wrapper.GetValue(valueIndex));
        }
        
        /// <summary>
        /// The nullable componentId lets a message concern the whole object rather than one
        /// component.
        /// </summary>
        [ClientRpc]
        private void RpcReturnMessage(string msg, int? componentId)
        {
           synchronizer.OnReturnMessage(componentId, msg);
        }

        [ClientRpc]
        private void RpcReturnError(string msg, int? componentId)
        {
            synchronizer.OnReturnError(componentId, msg);
        }
        
        [ClientRpc]
        private void RpcGameObjectInitialized(uint whoInitializedId)
        {
            synchronizer.OnStateContainerInitialized(whoInitializedId);
        }
        
        /// <summary>
        /// Runs on every client; the netId check skips the client whose local player made the
        /// change, so the update is not delivered back to where it came from.
        /// </summary>
        [ClientRpc]
        private void RpcValueUpdated(int componentId, NetworkValue value, string parameterName, int valueIndex, uint senderId)
        {
            if (senderId == NetworkClient.localPlayer.netId)
            {
                return;
            }
            
            synchronizer.OnValueSynchronized(componentId, value, parameterName, valueIndex, senderId);
        }
        
        [ClientRpc]
        private void RpcParameterUpdated(int componentId, NetworkParameter parameter, uint senderId)
        {
            if (senderId == NetworkClient.localPlayer.netId)
            {
                return;
            }
            
            synchronizer.OnParameterSynchronized(componentId, parameter, senderId);
        }
        
        [ClientRpc]
        private void RpcStateUpdated(int componentId, NetworkParameter[] parameters, uint senderId)
        {
            if (senderId == NetworkClient.localPlayer.netId)
            {
                return;
            }
            
            synchronizer.OnStateSynchronized(componentId, parameters, senderId);
        }

        [TargetRpc]
        private void TargetRpcReturnError(NetworkConnectionToClient target, string msg, int? componentId)
        {
            synchronizer.OnReturnError(componentId, msg);
        }
        
        [TargetRpc]
        private void TargetRpcReturnMessage(NetworkConnectionToClient target, string msg, int? componentId)
        {
            synchronizer.OnReturnMessage(componentId, msg);
        }
        
        [TargetRpc]
        private void TargetRpcDebugGetState(NetworkConnectionToClient target, int componentId, NetworkParameter[] parameters, string ignoredConnections)
        {
            synchronizer.DebugPrintComponentState(componentId, parameters, ignoredConnections);
        }
        
        /// <summary>
        /// Targeted replies accept a nullable senderId and pass false as the extra argument to the
        /// synchronizer, unlike the broadcast handlers, which use its default.
        /// </summary>
        [TargetRpc]
        private void TargetRpcGetState(NetworkConnectionToClient target, uint? senderId, int componentId, NetworkParameter[] parameters)
        {
            synchronizer.OnStateSynchronized(componentId, parameters, senderId, false);
        }
        
        [TargetRpc]
        private void TargetRpcGetParameter(NetworkConnectionToClient target, uint? senderId, int componentId, NetworkParameter parameter)
        {
            synchronizer.OnParameterSynchronized(componentId, parameter, senderId, false);
        }

        [TargetRpc]
        private void TargetRpcGetValue(NetworkConnectionToClient target, uint? senderId, int componentId, string parameterName, int valueIndex, NetworkValue value)
        {
            synchronizer.OnValueSynchronized(componentId, value, parameterName, valueIndex, senderId, false);
        }
        

    }
}
