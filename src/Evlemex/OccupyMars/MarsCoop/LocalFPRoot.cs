/*
 * Links the local first-person tools to their networked copies. Initialize subscribes to each
 * tool's visibility, particle and sound events, and pairs each FPTool with the NetworkFPTool found
 * by the same name on the given NetworkFPRoot. After that, every local state change is sent as a
 * command to that NetworkFPRoot, which relays it to all clients. The handlers ignore events until
 * Initialize has finished.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.MarsCoop
{
    public class LocalFPRoot : MonoBehaviour
    {
        [SerializeField] 
        private List<FPObject> fpObjects;
        
        public List<FPObject> FpObjects => fpObjects;
        

        private NetworkFPRoot networkFpRoot;

        private bool initialized;

        public Dictionary<IFpObjectStateEvents, bool> toolsLastStateDict = new Dictionary<IFpObjectStateEvents, bool>();

        /// <summary>
        /// Rebuilds fpObjects from direct children only, because foreach over a Transform yields
        /// just its immediate children, and discards whatever the inspector list held.
        /// </summary>
        private void UpdateToolsList()
        {
            fpObjects.Clear();

            foreach (Transform toolTransform in transform)
            {
                var fpObject = toolTransform.GetComponent<FPObject>();
                if (fpObject!=null)
                {
                    fpObjects.Add(fpObject);
                }
            }
        }

        public void Initialize(NetworkFPRoot networkFpRoot)
        {
            foreach (var fpObject in fpObjects)
            {
                if (fpObject is IFpObjectStateEvents fpObjectStateEvents)
                {
                    fpObjectStateEvents.OnVisibilityStateChanged += onToolVisibilityStateChanged;
                    fpObjectStateEvents.OnParticlePlayStateChanged += onParticleStateChanged;
                    fpObjectStateEvents.OnSoundPlayStateChanged += onSoundStateChanged;   
                }

                if (fpObject is FPTool fpTool)
                {
                    // A name that isn't found (GetNetworkFpObject logs and returns null) or a
                    // missing NetworkFPTool component skips the pairing without further error.
                    networkFpRoot.GetNetworkFpObject(fpTool.ObjectName)?.GetComponent<NetworkFPTool>()?.LocalInitialize(fpTool, networkFpRoot);
                }
            }

            // The root is stored and the flag set only after the loop, so any event raised while
            // subscribing or pairing is dropped by the initialized check.
            this.networkFpRoot = networkFpRoot;
            initialized = true;
        }

        private void onToolVisibilityStateChanged(string toolName, bool visible)
        {
            if (!initialized)
            {
                return;
            }
            
            networkFpRoot.CmdSyncNetworkToolState(toolName, visible);
        }

        private void onParticleStateChanged(string toolName, bool playing)
        {
            if (!initialized)
            {
                return;
            }
            
            // The tool name isn't sent; receivers apply particles to whichever tool was last
            // synced by visibility.
            networkFpRoot.CmdPlayParticles(playing);
        }
        
        private void onSoundStateChanged(string toolName, bool playing, string clipName, bool loop)
        {
            if (!initialized)
            {
                return;
            }
            
            networkFpRoot.CmdPlaySound(playing, clipName, loop);
        }

        void OnDestroy()
        {
        }
    }
}
