/*
 * Connects the ISynchronizedComponents under one GameObject to the ComponentStateServerContainer
 * on this object. Initialize starts a coroutine that waits for the local player and gathers the
 * components. If the container already reports itself initialized, the components are initialized
 * at once; otherwise each component's declared parameters go to the container's InitializeServer,
 * and initialization waits for OnStateContainerInitialized. Outgoing request methods forward a
 * component index plus the local player's netId to container commands, and the On*Synchronized
 * callbacks route received state, parameters or values back to the component at that index. A
 * component's position in the gathered array is its id throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cinemachine.Utility;
using Mirror;
using UnityEngine;
using Random = System.Random;
using Quaternion = UnityEngine.Quaternion;
using Vector3 = UnityEngine.Vector3;

namespace Evlemex.OccupyMars.MarsCoop.Synchronization
{
    
    
    /// <summary>
    /// The initialization coroutine's GetComponent relies on this attribute to find the container
    /// on this same GameObject.
    /// </summary>
    [RequireComponent(typeof(ComponentStateServerContainer))]
    public class GameObjectSynchronizer : MonoBehaviour, ISynchronizer
    {
        
        /// <summary>
        /// Inspector-only debug fields; foundComponents holds component type names in index order,
        /// is filled by InitializeComponents, and is read by both debug methods.
        /// </summary>
        [Space(10)]
        [Header("Debug")]
        [SerializeField] private List<string> foundComponents;
        /// <summary>
        /// Component index chosen in the Inspector for DebugRequestComponentState; it must fall
        /// within foundComponents.
        /// </summary>
        [SerializeField] private int indexOfComponentToShow;
        /// <summary>
        /// Text shown in the Inspector; each debug path overwrites it with an error message or the
        /// formatted state.
        /// </summary>
        [SerializeField, TextArea(5, 500)] private string result;
        
        
        public bool Initialized => synchronizerInitialized;

        public ComponentStateServerContainer ComponentStateServerContainer => stateServerContainer;

        private GameObject synchronizedGameObject;
        /// <summary>
        /// Filled once by the coroutine; an element's array position is the componentId passed to
        /// every container command and expected back in every callback.
        /// </summary>
        private ISynchronizedComponent[] synchronizedComponents;
        private ComponentStateServerContainer stateServerContainer;
        private bool synchronizerInitialized;
        /// <summary>
        /// Makes InitializeComponents run its body at most once, even if
        /// OnStateContainerInitialized is called again.
        /// </summary>
        private bool componentsInitialized;
        /// <summary>
        /// Stays null when the container was already initialized before this client arrived, so the
        /// lifted comparison in InitializeComponents yields false and no component is told it
        /// initialized the server.
        /// </summary>
        private uint? whoInitializedServerId;
        

        /// <summary>
        /// Call this before any request method, because those read stateServerContainer and
        /// synchronizedComponents, which the coroutine sets only once a local player exists.
        /// </summary>
        public void Initialize(GameObject synchronizedGO)
        {
            synchronizedGameObject = synchronizedGO;
            StartCoroutine(InitializeCoroutine());
        }

        private System.Collections.IEnumerator InitializeCoroutine()
        {
            // everything needs to wait for the local player
            while (NetworkClient.localPlayer == null)
            {
                // Polls once per frame; the netId used in every command and in the echo checks
                // comes from NetworkClient.localPlayer.
                yield return null;
            }
            
            stateServerContainer = GetComponent<ComponentStateServerContainer>();

            // The true argument includes inactive children, so disabled components still get an
            // index and are initialized.
            synchronizedComponents = synchronizedGameObject.GetComponentsInChildren<ISynchronizedComponent>(true);
            // Set before the early path below so that the guard in InitializeComponents lets it
            // run.
            synchronizerInitialized = true;
            
            // If server was already initialized by some other client in past at this moment,
            // skip state inicialization and proceed to state sync
            if (stateServerContainer.Initialized)
            {
                // A client arriving after initialization takes the existing server state instead
                // of sending its own declared parameters.
                InitializeComponents();
                yield break;
            }

            List<ComponentInitializationInfo> componentStartInfos = new List<ComponentInitializationInfo>();
            for (int i = 0; i < synchronizedComponents.Length; i++)
            {
                // A component returning null declares nothing and is left out, but the loop index
                // still counts it, so ComponentIndex stays equal to the array position; with three
                // components where the second returns null, the infos carry indices 0 and 2.
                List<DeclaredParameter> declaredParams = synchronizedComponents[i].GetDeclaredParameters();
                if (declaredParams == null)
                    continue;
                
                componentStartInfos.Add(new ComponentInitializationInfo(declaredParams, i));
            }
            // Components are not initialized here; InitializeComponents runs once
            // OnStateContainerInitialized is called with the initializer's id.
            stateServerContainer.InitializeServer(componentStartInfos);
        }

        private void InitializeComponents()
        {
            // Skips repeat calls and calls that arrive before the coroutine has filled
            // synchronizedComponents.
            if (componentsInitialized || !synchronizerInitialized)
                return;
            
            // True only on the client whose netId matches the id passed to
            // OnStateContainerInitialized, so each component learns whether its declared
            // parameters seeded the server state.
            bool serverInitializeByYou = whoInitializedServerId == NetworkClient.localPlayer.netId;
            foundComponents = new List<string>();
            for (int i = 0; i < synchronizedComponents.Length; i++)
            {
                // Each component receives this synchronizer as its ISynchronizer and its array
                // index as the id for its later requests.
                synchronizedComponents[i].Initialize(this, i, serverInitializeByYou);
                foundComponents.Add(synchronizedComponents[i].GetType().Name);
            }

            componentsInitialized = true;
        }
        
        // Debug function for inspector
        private void DebugRequestComponentState()
        {
            // The checks run in order and stop at the first failure, writing the reason into
            // result.
            if (synchronizedComponents == null)
            {
                result = "Synchronized components null";
                return;
            }
            
            // foundComponents is filled during component initialization, so an index passes only
            // if it names an initialized component.
            if (indexOfComponentToShow < 0 || foundComponents.Count <= indexOfComponentToShow)
            {
                result = "Wrong index";
                return;
            }

            if (stateServerContainer == null)
            {
                result = "State container null";
                return;
            }
            
            // This text stays until something else writes result, such as
            // DebugPrintComponentState.
            result = "Waiting for response from server";
            stateServerContainer.CmdDebugGetState(indexOfComponentToShow);
        }
        
        // Debug function for inspector
        public void DebugPrintComponentState(int componentId, NetworkParameter[] stateParameters, string ignoredConnections)
        {
            // Builds one line per parameter and one indented line per value; a parameter named hp
            // holding the Int 5 adds the lines "[0] hp" and "---[0] Int Value : 5" under the
            // header.
            string stringToShow = foundComponents[componentId] + " State";

            if (stateParameters == null)
            {
                result = "State parameters empty!!";
                return;
            }
            
            for (int i = 0; i < stateParameters.Length; i++)
            {
                stringToShow += '\n' + $"[{i}] {stateParameters[i].ParameterName}";
                for (int j = 0; j < stateParameters[i].Values.Length; j++)
                {
                    stringToShow += '\n';

                    if (stateParameters[i].Values == null)
                    {
                        stringToShow += "Values null";
                        continue;
                    }
                    // RandomInt and RandomFloat have no case here, so their lines stay empty apart
                    // from the newline.
                    switch (stateParameters[i].Values[j].Type)
                    {
                        case NetworkValueType.Undefined:
                            stringToShow += $"---[{j}] Undefined Value";
                            break;
                        case NetworkValueType.Int:
                            stringToShow += $"---[{j}] Int Value : {stateParameters[i].Values[j].IntVal}";
                            break;
                        case NetworkValueType.String:
                            stringToShow += $"---[{j}] String [Value : {stateParameters[i].Values[j].StringVal}";
                            break;
                        case NetworkValueType.Float:
                            stringToShow += $"---[{j}] Float Value : {stateParameters[i].Values[j].FloatVal}";
                            break;
                        case NetworkValueType.Vector3:
                            stringToShow += $"---[{j}] Vector3 Value : {stateParameters[i].Values[j].Vector3Val}";
                            break;
                        case NetworkValueType.Bool:
                            stringToShow += $"---[{j}] Bool Value : {stateParameters[i].Values[j].BoolVal}";
                            break;
                    }
                }
            }

            // Appended directly with no separator, so any line break must come from the string
            // itself.
            stringToShow += ignoredConnections;

            result = stringToShow;
        }

        #region Debug functions
        
        // Debug function
        private string GetComponentName(int? componentId)
        {
            // A null id, used for messages not tied to one component, prints as "-".
            return componentId == null ? "-" : synchronizedComponents[(int)componentId].GetType().Name;
        }

        /// <summary>
        /// Like the other request methods, this forwards the component id plus the local player's
        /// netId to the matching container command.
        /// </summary>
        public void StopReceivingChangesRequest(int componentId)
        {
            if(stateServerContainer == null)
                Debug.Log("server container nulll");
            
            if(NetworkClient.localPlayer == null)
                Debug.Log("local player null");
                
            stateServerContainer.CmdStopReceivingChanges(componentId, NetworkClient.localPlayer.netId);
        }
        
        public void ResumeReceivingChangesRequest(int componentId)
        {
            stateServerContainer.CmdResumeReceivingChanges(componentId, NetworkClient.localPlayer.netId);
        }
        
        public void GetStateRequest(int componentId)
        {
            stateServerContainer.CmdGetState(componentId, NetworkClient.localPlayer.netId);
        }
        
        public void GetParameterRequest(int componentId, string parameterName)
        {
            stateServerContainer.CmdGetParameter(componentId, NetworkClient.localPlayer.netId, parameterName);
        }

        /// <summary>
        /// Without arguments, this targets the value named "noName" at index 0, the same defaults
        /// as SendValueSynchronizeRequest.
        /// </summary>
        public void GetValueRequest(int componentId, string parameterName = "noName", int valueIndex = 0)
        {
            stateServerContainer.CmdGetValue(componentId, NetworkClient.localPlayer.netId, parameterName, valueIndex);
        }

        public void SendStateSynchronizeRequest(int componentId, NetworkParameter[] parameters)
        {
            // Logs the component's type name first; an index outside synchronizedComponents throws
            // here, before any command is sent.
            MarsCoopLog.Log(this, $"[{synchronizedComponents[componentId].GetType().Name}] >>> Send STATE synchronize request", MarsCoopLog.LogColor.Yellow);
            stateServerContainer.CmdSynchronizeState(componentId, parameters, NetworkClient.localPlayer.netId);
        }
        public void SendParameterSynchronizeRequest(int componentId, NetworkParameter parameter)
        {
            MarsCoopLog.Log(this, $"[{synchronizedComponents[componentId].GetType().Name}] >>> Send PARAMETER synchronize request", MarsCoopLog.LogColor.Yellow);
            stateServerContainer.CmdSynchronizeParameter(componentId, parameter, NetworkClient.localPlayer.netId);
        }
        public void SendValueSynchronizeRequest(int componentId, NetworkValue value, string parameterName = "noName", int valueIndex = 0)
        {
            MarsCoopLog.Log(this, $"[{synchronizedComponents[componentId].GetType().Name}] >>> Send VALUE synchronize request", MarsCoopLog.LogColor.Yellow);
            stateServerContainer.CmdSynchronizeValue(componentId, value, parameterName, valueIndex, NetworkClient.localPlayer.netId);
        }
        
        /// <summary>
        /// Records which player's netId initialized the container, then initializes the components
        /// if the coroutine has already gathered them.
        /// </summary>
        public void OnStateContainerInitialized(uint whoInitializedId)
        {
            whoInitializedServerId = whoInitializedId;
            InitializeComponents();
        }

        // Debug function
        public void OnReturnMessage(int? componentId, string msg)
        {
            MarsCoopLog.Log(this, $"[{GetComponentName(componentId)}] {msg}", MarsCoopLog.LogColor.Cyan);
        }
        
        // Debug function
        public void OnReturnError(int? componentId, string msg)
        {
            MarsCoopLog.LogError(this, $"[{GetComponentName(componentId)}] {msg}");
        }

        #endregion

        public void OnStateSynchronized(int componentId, NetworkParameter[] parameters, uint? senderId, bool dontSynchronizeSender = true)
        {
            // With the default dontSynchronizeSender, a change the local player sent itself is
            // dropped, so a component does not reapply its own update; a null senderId never
            // matches the local player.
            if (dontSynchronizeSender)
                if (senderId != null && senderId is var senderIdV && senderIdV == NetworkClient.localPlayer.netId)
                    return;
            
            var component = synchronizedComponents[componentId];
            
            string senderName;
            // "yourself." can appear only when dontSynchronizeSender is false, since otherwise a
            // local sender has already returned above; a null sender shows as "??".
            if (senderId != null)
                if (senderId is var senderIdId && senderIdId == NetworkClient.localPlayer.netId)
                    senderName = "yourself.";
                else
                    senderName = ($"player {senderId.Value}");
            else
                senderName = "??";

            MarsCoopLog.Log(this, $"[{component.GetType().Name}] <<< Received STATE sync from {senderName}", MarsCoopLog.LogColor.Yellow);
            
            // Does nothing unless the component overrides the interface's default
            // ReceiveUpdatedState.
            component.ReceiveUpdatedState(parameters);
        }
        
        public void OnParameterSynchronized(int componentId, NetworkParameter parameter, uint? senderId, bool dontSynchronizeSender = true)
        {
            // Applies the same echo rule and sender labelling as OnStateSynchronized, for a single
            // parameter.
            if (dontSynchronizeSender)
                if (senderId != null && senderId is var senderIdV && senderIdV == NetworkClient.localPlayer.netId)
                    return;
            
            var component = synchronizedComponents[componentId];
            
            string senderName;
            if (senderId != null)
                if (senderId is var senderIdId && senderIdId == NetworkClient.localPlayer.netId)
                    senderName = "yourself.";
                else
                    senderName = ($"player {senderId.Value}");
            else
                senderName = "??";
            MarsCoopLog.Log(this, $"[{component.GetType().Name}] <<< Received PARAMETER sync from {senderName}", MarsCoopLog.LogColor.Yellow);
            component.ReceiveUpdatedParameter(parameter);
        }
        
        public void OnValueSynchronized(int componentId, NetworkValue value, string parameterName, int valueIndex, uint? senderId, bool dontSynchronizeSender = true)
        {
            // Applies the same echo rule as the other handlers; parameterName and valueIndex pass
            // through unchanged to locate the value inside the component.
            if (dontSynchronizeSender)
                if (senderId != null && senderId is var senderIdV && senderIdV == NetworkClient.localPlayer.netId)
                    return;
            
            var component = synchronizedComponents[componentId];
            
            string senderName;
            if (senderId != null)
                if (senderId is var senderIdId && senderIdId == NetworkClient.localPlayer.netId)
                    senderName = "yourself.";
                else
                    senderName = ($"player {senderId.Value}");
            else
                senderName = "??";
            
            MarsCoopLog.Log(this, $"[{component.GetType().Name}] <<< Received VALUE sync from {senderName}", MarsCoopLog.LogColor.Yellow);
            component.ReceiveUpdatedValue(value, parameterName, valueIndex);
        }
    }
}
