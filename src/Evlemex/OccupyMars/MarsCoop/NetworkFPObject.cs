/*
 * Mirrors an FPObject held by a networked player: it copies the object's tool, sound and particle
 * settings, moves tools under a bone of the player's actor, and switches the object, its hand IK,
 * its audio and its particles on and off on request. SetupFromFPObject reads the sibling FPObject
 * into the serialized fields. Initialize then caches the NetworkPlayer and its NetworkFpRoot and
 * builds the clip lookup. Activate, Deactivate and PlaySound rely on these cached values, so
 * Initialize has to run before them.
 */
using System.Collections.Generic;
using UltimateSurvival;
using UnityEngine;

namespace Evlemex.OccupyMars.MarsCoop
{
    [RequireComponent(typeof(FPObject))]
    public class NetworkFPObject : MonoBehaviour
    {
        [SerializeField]
        private string objectName;

        [SerializeField] 
        private bool isTool, isCable,isAirCompressor;

        [Header("Tool")]
        [SerializeField]
        private Vector3 positionOffset, rotationOffset;

        [SerializeField]
        private Transform keepTransform;
        
        [SerializeField]
        private string keepTransformName;

        [SerializeField] 
        private PlayerTools toolType;

        [SerializeField] 
        private bool usesSoundTools;

        [SerializeField] 
        private SoundType soundType;
        
        [SerializeField] 
        private List<ParticleSystem> particles;

        [Header("Tool IK")]
        [SerializeField]
        private bool forceIK;
        
        [SerializeField]
        private Transform rightHand;

        [SerializeField]
        private Transform rightHandHelper;

        [SerializeField, Range(0, 1)]
        private float rightWeight;

        [SerializeField]
        private Transform leftHand;

        [SerializeField]
        private Transform leftHandHelper;

        [SerializeField, Range(0, 1)]
        private float leftWeight;

        [Header("Audio")]
        [SerializeField]
        private bool hasOwnAudioList;
        
        [SerializeField] 
        private AudioSource audioSource;
        
        [SerializeField] 
        private List<AudioClip> audioClips;

        /// <summary>
        /// Keyed by AudioClip.name and filled by Initialize only when hasOwnAudioList is set.
        /// </summary>
        private Dictionary<string, AudioClip> audioClipsDict = new Dictionary<string, AudioClip>();

        private NetworkFPRoot networkFpRoot;
        private NetworkPlayer networkPlayer;

        private bool isVisibleInHands;
        private bool isPlayingParticles;
        private bool isPlayingSound;

        public string ObjectName => objectName;
        public PlayerTools ToolType => toolType;
        public bool IsVisibleInHands => isVisibleInHands;
        public bool IsPlayingParticles => isPlayingParticles;
        public bool IsPlayingSound => isPlayingSound;

        /// <summary>
        /// The flags are cleared first and the type checks then run in order. An FPTool that is
        /// also an AirCompressorTool keeps its tool settings, but it ends with usesSoundTools false
        /// and hasOwnAudioList true.
        /// </summary>
        private void SetupFromFPObject()
        {
            var fpObject = GetComponent<FPObject>();
            objectName = fpObject.ObjectName;
            isTool = false;
            isCable = false;
            usesSoundTools = false;

            if (fpObject is FPTool fpTool)
            {
                isTool = true;
                objectName = fpTool.ObjectName;
                positionOffset = fpTool.GetPosOffset;
                rotationOffset = fpTool.GetRotatOffset;
                toolType = fpTool.currentTools;
                // The FPTool component is switched off, and this object keeps working from the
                // values copied above.
                fpTool.enabled = false;
                // Children are gathered only when the serialized list is empty, and inactive
                // children count as well.
                if (particles.Count == 0)
                {
                    particles.AddRange(GetComponentsInChildren<ParticleSystem>(true));
                }

                // Only Welder, HandDrill and Grinder map to a SoundType, so any other tool leaves
                // the SoundTools path off.
                switch (toolType)
                {
                    case PlayerTools.Welder:
                        usesSoundTools = true;
                        soundType = SoundType.Welder;
                        break;
                    case PlayerTools.HandDrill:
                        usesSoundTools = true;
                        soundType = SoundType.HandDrill;
                        break;
                    case PlayerTools.Grinder:
                        usesSoundTools = true;
                        soundType = SoundType.Grinder;
                        break;
                    default:
                        usesSoundTools = false;
                        break;
                }

                // The AudioSource is taken from this same GameObject, and only when
                // hasOwnAudioList was already set in the inspector.
                if (hasOwnAudioList)
                {
                    audioSource = GetComponent<AudioSource>();
                }
            }

            if (fpObject is AirCompressorTool)
            {
                isAirCompressor = true;
                usesSoundTools = false;
                hasOwnAudioList = true;
                return;
            }

            if (fpObject is CableSystemFPObject)
            {
                isCable = true;
                return;
            }
        }

        /// <summary>
        /// Must sit under a NetworkPlayer in the hierarchy, because both cached references come
        /// from that parent.
        /// </summary>
        public void Initialize()
        {
            networkPlayer = GetComponentInParent<NetworkPlayer>();
            networkFpRoot = networkPlayer.NetworkFpRoot;
            
            // The bone is looked up by name anywhere under the actor's transform, and only when no
            // Transform was assigned.
            if (isTool && !string.IsNullOrEmpty(keepTransformName) && keepTransform == null)
            {
                var networkPlayerActor = GetComponentInParent<NetworkPlayer>();
                keepTransform = networkPlayerActor.Actor.transform.FindDeepChild(keepTransformName);
            }

            // The offsets are applied as local values relative to keepTransform. The parent check
            // means a tool already under it keeps its current local pose.
            if (isTool && transform.parent != keepTransform && keepTransform != null)
            {
                transform.parent = keepTransform;
                transform.localPosition = positionOffset;
                transform.localEulerAngles = rotationOffset;
            }

            // Clip names must be unique, because Dictionary.Add throws on a key it already holds.
            if (hasOwnAudioList)
            {
                foreach (var audioClip in audioClips)
                {
                    audioClipsDict.Add(audioClip.name, audioClip);
                }
            }
        }

        public void Activate()
        {
            gameObject.SetActive(true);
            // activeInHierarchy stays false while any parent is inactive, whatever this object's
            // own flag says.
            if (!gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);
            }

            // Passes the hand targets, the helpers and the 0 to 1 weights to the animator
            // controller, and Deactivate clears them again.
            if (forceIK)
            {
                networkPlayer.NetworkAnimatorController.ActivateIK(leftHand, 
                    rightHand, leftHandHelper, rightHandHelper, leftWeight, rightWeight);
            }
        }

        public void Deactivate()
        {
            gameObject.SetActive(false);
            if (forceIK)
            {
                networkPlayer.NetworkAnimatorController.DeactivateIK();
            }
        }

        /// <summary>
        /// Handles two independent outputs. With its own list, play=true puts the named clip on
        /// audioSource with the given loop flag, and play=false stops that source. For example,
        /// PlaySound(true, "x", false) with no clip named "x" logs an error and returns, so the
        /// SoundTools call below is skipped as well.
        /// </summary>
        public void PlaySound(bool play, string clipName, bool loop)
        {
            if (hasOwnAudioList)
            {
                if (play)
                {
                    if (!audioClipsDict.TryGetValue(clipName, out var audioClip))
                    {
                        MarsCoopLog.LogError(this, "Clip " + clipName + " not found");
                        return;
                    }

                    audioSource.clip = audioClip;
                    audioSource.loop = loop;
                    audioSource.Play();
                }
                else
                {
                    audioSource.Stop();
                }
            }

            // Stopping sends no call: SoundTools plays its end clip by itself after the last Play.
            if (usesSoundTools && play)
            {
                networkFpRoot.SoundTools.Play(soundType);
            }
        }

        /// <summary>
        /// A null list does nothing, and an empty list runs no loop. Each system's GameObject is
        /// switched on before Play and off before Stop, so the emitters are hidden while stopped.
        /// </summary>
        public void PlayParticles(bool play)
        {
            if (particles==null)
            {
                return;
            }
            
            if (play)
            {
                foreach (var particleSystem in particles)
                {
                    particleSystem.gameObject.SetActive(true);
                    particleSystem.Play();
                }
            }
            else
            {
                foreach (var particleSystem in particles)
                {
                    particleSystem.gameObject.SetActive(false);
                    particleSystem.Stop();
                }
            }
        }

        private void OnEnable()
        {
        }
        

        private void OnDisable()
        {
        }
    }
}
