/*
 * Holds a player's network copies of first-person objects and relays their state. Commands from
 * the owning client reach the server, which rebroadcasts each one as a ClientRpc to every client.
 * A visibility sync also records the named object as currentlyUsedTool, and later particle and
 * sound RPCs act only on that object, so they need an earlier visibility RPC. Awake indexes
 * networkTools by ObjectName and initializes each one; GetNetworkFpObject reads that index.
 */
using System.Collections.Generic;
using Mirror;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.MarsCoop
{
    public class NetworkFPRoot : NetworkBehaviour
    {
        [SerializeField] 
        private LocalFPRoot localFpRootPrefab;

        [SerializeField]
        private List<NetworkFPObject> networkTools;

        [SerializeField]
        private SoundTools soundTools;

        private Dictionary<string, NetworkFPObject> toolsDict = new Dictionary<string, NetworkFPObject>();
        
        private Dictionary<PlayerTools, NetworkFPObject> toolsDict2 = new Dictionary<PlayerTools, NetworkFPObject>();
        
        public SoundTools SoundTools => soundTools;

        private LocalFPRoot localFpRoot;

        private NetworkFPObject currentlyUsedTool;

        private void Awake()
        {
            foreach (var networkTool in networkTools)
            {
                // A duplicate ObjectName makes Add throw, which stops the loop for the remaining
                // tools.
                toolsDict.Add(networkTool.ObjectName, networkTool);
                // The NetworkFPTool, if present, is initialized before the NetworkFPObject.
                networkTool.GetComponent<NetworkFPTool>()?.Initialize();
                networkTool.Initialize();
            }
        }

        public NetworkFPObject GetNetworkFpObject(string name)
        {
            if (toolsDict.TryGetValue(name, out var networkFpObject))
            {
                return networkFpObject;
            }
            
            MarsCoopLog.LogError(this, "Can't find " + name);
            return null;
        }

        
        /// <summary>
        /// Mirror accepts these commands only from the client that has authority over this object.
        /// </summary>
        [Command]
        public void CmdPlaySound(bool play, string clipName, bool loop)
        {
            RpcPlaySound(play, clipName, loop);
        }

        [Command]
        public void CmdSyncNetworkToolState(string objectName, bool isEnabled)
        {
           RpcSyncNetworkToolState(objectName, isEnabled);
        }
        
        [Command]
        public void CmdPlayParticles(bool isPlaying)
        {
            RpcPlayParticles(isPlaying);
        }
        
        [ClientRpc]
        private void RpcSyncNetworkToolState(string objectName, bool isEnabled)
        {
            if (!toolsDict.TryGetValue(objectName, out var networkFpObject))
            {
                MarsCoopLog.LogError(this, "Couldn't find tool " + objectName);
                return;
            }

            // This is recorded even when disabling, so after a tool is hidden, particle and sound
            // calls still go to it until another tool is synced.
            currentlyUsedTool = networkFpObject;

            if (isEnabled)
            {
                networkFpObject.Activate();
            }
            else
            {
                networkFpObject.Deactivate();
            }
        }

        [ClientRpc]
        private void RpcPlayParticles(bool isPlaying)
        {
            if (currentlyUsedTool == null)
            {
                return;
            }

            currentlyUsedTool.PlayParticles(isPlaying);
        }

        [ClientRpc]
        public void RpcPlaySound(bool play, string clipName, bool loop)
        {
            if (currentlyUsedTool == null)
            {
                return;
            }

            currentlyUsedTool.PlaySound(play, clipName, loop);
        }
    }
}
