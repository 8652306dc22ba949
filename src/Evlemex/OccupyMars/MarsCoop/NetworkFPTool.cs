/*
 * Networked counterpart of a first-person tool that plays hit effects on every client. On the
 * owning client, the local FPTool's hit event is packed into a parameter struct and sent to the
 * server, which relays it to all clients. Each client stores the parameters and runs the hit
 * handler that Initialize picked for the tool type, which plays the tool sound and, for the
 * welder, places a trail at the hit point. Tool data and offsets are copied from the prefab in the
 * editor.
 */
using UltimateSurvival;
using Mirror;
using UnityEngine;

namespace Evlemex.OccupyMars.MarsCoop
{
    public class NetworkFPTool : NetworkBehaviour
    {
        [SerializeField] private FPObject fpObjectPrefab;
        [SerializeField] private FPTool fpToolPrefab;
        [SerializeField] private string objectName;
        [SerializeField] private Vector3 positionOffset;
        [SerializeField] private Vector3 rotationOffset;
        [SerializeField] private Transform keepTransform;
        [SerializeField] private PlayerTools toolType;
        
        private bool particlePlay;
        
        private SoundTools soundTools;
        private FPTool localTool;
        private bool initialized;
        private WelderTrail welderTrail;
        private OnHitParameters currentOnHitParameters;
        
        private delegate void ToolDelegate();

        private ToolDelegate OnToolUpdate;
        private ToolDelegate OnToolHit;
        
        public string ObjectName => objectName;

        /// <summary>
        /// Sets the local tool that OnEnable subscribes to on the owner, so it has to be called
        /// before the component is enabled there.
        /// </summary>
        public void LocalInitialize(FPTool fpTool, NetworkFPRoot networkFpRoot)
        {
            localTool = fpTool;
        }

        public void Initialize()
        {
            // Looks up the sound player on a parent NetworkFPRoot, which the hit handlers need in
            // order to play sounds.
            soundTools = GetComponentInParent<NetworkFPRoot>().SoundTools;
            
            if (transform.parent != keepTransform && keepTransform != null)
            {
                transform.parent = keepTransform;
            }
            
            // Tool types other than the three listed leave both delegates null, so hits for those
            // types do nothing.
            switch (toolType)
            {
                case PlayerTools.Welder :
                    OnToolUpdate = WelderFixedUpdate;
                    OnToolHit = OnWelderHit;
                    break;
                case PlayerTools.HandDrill :
                    OnToolUpdate = DrillFixedUpdate;
                    OnToolHit = OnDrillHit;
                    break;
                case PlayerTools.Grinder :
                    OnToolUpdate = GrinderFixedUpdate;
                    OnToolHit = OnGrinderHit;
                    break;
            }
        }
        
        /// <summary>
        /// Data sent from the owner to the server and on to clients: whether the welder trail is
        /// on, plus the hit point and normal of the tool ray.
        /// </summary>
        readonly struct OnHitParameters
        {
            public readonly bool WelderRayOn;
            public readonly Vector3 ToolRayHitPoint;
            public readonly Vector3 ToolRayNormal;

            public OnHitParameters(bool welderRayOn, Vector3 toolRayHitPoint, Vector3 toolRayNormal)
            {
                WelderRayOn = welderRayOn;
                ToolRayHitPoint = toolRayHitPoint;
                ToolRayNormal = toolRayNormal;
            }
        }


        /// <summary>
        /// Runs in the editor. When the prefab is an FPTool, its name, offsets and tool type are
        /// copied; otherwise only the name is.
        /// </summary>
        protected override void OnValidate()
        {
            base.OnValidate();
            
            if (fpObjectPrefab == null) return;

            objectName = fpObjectPrefab.ObjectName;

            if (fpObjectPrefab is FPTool fpTool)
            {
                fpToolPrefab = fpTool;
                positionOffset = fpTool.GetPosOffset;
                rotationOffset = fpTool.GetRotatOffset;
                toolType = fpTool.currentTools;
            }

        }

        private void OnEnable()
        {
            // Only the owning client listens to the local tool; other copies receive hits through
            // the RPC.
            if (isOwned == false) return;

            localTool.OnHitTool += onHitTool;
        }

        private void OnDisable()
        {
            if (isOwned == false) return;

            localTool.OnHitTool -= onHitTool;
        }

        private void onHitTool()
        {
            CmdOnHitTool(new OnHitParameters(localTool.WelderTrailOn,localTool.ToolRay.hit.point,localTool.ToolRay.hit.normal));
        }

        /// <summary>
        /// Runs on the server when the owning client calls it, and forwards the parameters
        /// unchanged to all clients.
        /// </summary>
        [Command]
        private void CmdOnHitTool(OnHitParameters onHitParameters)
        {
            RpcOnHitTool(onHitParameters);
        }
        
        [ClientRpc]
        private void RpcOnHitTool(OnHitParameters onHitParameters)
        {
            // Stored in a field because the handler delegates take no arguments; OnWelderHit reads
            // the hit point from here.
            currentOnHitParameters = onHitParameters;
            OnToolHit?.Invoke();
        }

        private void OnWelderHit()
        {
            MarsCoopLog.Log(this,"Welder hit", MarsCoopLog.LogColor.Cyan);
            
            soundTools.Play(SoundType.Welder);
            // Made on a hit from the asset FPTool's own trail comes from; ParticleStop's Clean destroys it.
            if (welderTrail == null)
            {
                welderTrail = (Instantiate(Resources.Load("WelderTrail", typeof(GameObject))) as GameObject).GetComponent<WelderTrail>();
            }
            // The trail is reused, so later hits only reactivate and move it.
            welderTrail.gameObject.SetActive(true);
            welderTrail.transform.position = currentOnHitParameters.ToolRayHitPoint;
        }
        
        private void OnDrillHit()
        {
            MarsCoopLog.Log(this,"Drill hit", MarsCoopLog.LogColor.Cyan);
            soundTools.Play(SoundType.HandDrill);
        }

        private void OnGrinderHit()
        {
            MarsCoopLog.Log(this,"Grinder hit", MarsCoopLog.LogColor.Cyan);
            soundTools.Play(SoundType.Grinder);
        }

        private void WelderFixedUpdate()
        {
            
        }

        private void DrillFixedUpdate()
        {
            
        }

        private void GrinderFixedUpdate()
        {
            
        }

        private void ParticleStop()
        {
            // Clears and hides the trail but keeps the instance for the next welder hit.
            if (welderTrail != null)
            {
                welderTrail.Clean();
                welderTrail.gameObject.SetActive(false);
            }

            particlePlay = false;
        }

        private void FixedUpdate()
        {
            if (isOwned == true)
            {
                OwnerFixedUpdate();
            }
        }
        
        private void OwnerFixedUpdate()
        {
            
        }
    }

}
