/*
 * A networked player avatar that exposes its animators, transform sync, profile sync and
 * held-object components through read-only properties. When this client gains authority, a
 * coroutine waits one frame at a time until MarsCoopManager exposes a LocalPlayer. It then
 * attaches itself to that player and subscribes to the manager's cleanup request, which destroys
 * this game object. OnDisable removes that subscription.
 */
using System.Collections;
using Mirror;
using NodeCanvas.DialogueTrees;
using Evlemex.OpenCoop.MirrorAsset;
using Evlemex.UI.View;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Timeline;
using UnityEngine.UIElements;

namespace Evlemex.OccupyMars.MarsCoop
{
    public partial class NetworkPlayer : NetworkBehaviour
    {
        [SerializeField][Header("Animators")]
        private Animator animator;
        
        [SerializeField]
        private NetworkAnimator networkAnimator;
        
        [SerializeField]
        private NetworkAnimatorController networkAnimatorController;

        [SerializeField]
        [Header("Profile sync")]
        private FacePartChangerSync facePartChangerSync;
        
        [SerializeField]
        private MarsCoopActorProfileUpdater marsCoopActorProfileUpdater;

        [SerializeField]
        
        [Space]
        private NetworkTransformUnreliable networkTransform;
        
        [SerializeField]
        private EvlemexNetworkRoomPlayer evlemexNetworkRoomPlayer;

        [SerializeField]
        private NetworkFPRoot networkFpRoot;

        [SerializeField]
        private GameObject actor;
        
        [SerializeField]
        [Space]
        private NetworkPlayerObjectsInHands objectsInHands;

        /// <summary>
        /// Filled by the Initialize coroutine from MarsCoopManager. The setter is public, so a
        /// value set beforehand skips the wait.
        /// </summary>
        public LocalPlayer LocalPlayer { get; set; }

        public Animator Animator => animator;
        public NetworkAnimator NetworkAnimator => networkAnimator;
        public EvlemexNetworkRoomPlayer EvlemexNetworkRoomPlayer => evlemexNetworkRoomPlayer;

        public NetworkTransformUnreliable NetworkTransform => networkTransform;
        public NetworkPlayerObjectsInHands ObjectsInHands => objectsInHands;
        public NetworkFPRoot NetworkFpRoot => networkFpRoot;
        public GameObject Actor => actor;
        public FacePartChangerSync FacePartChangerSync => facePartChangerSync;
        public MarsCoopActorProfileUpdater MarsCoopActorProfileUpdater => marsCoopActorProfileUpdater;
        public NetworkAnimatorController NetworkAnimatorController => networkAnimatorController;

        public override void OnStartAuthority()
        {
            if (initialized)
            {
                return;
            }
            // Runs as a coroutine because the manager's LocalPlayer may not exist yet when
            // authority arrives.
            StartCoroutine(Initialize());
        }

        private IEnumerator Initialize()
        {
            // Polls once per frame with no time limit.
            while (LocalPlayer == null)
            {
                LocalPlayer = MarsCoopManager.Instance.LocalPlayer;
                yield return null;
            }
            LocalPlayer.AttachNetworkPlayer(this);

            // Subscribed only after attaching, so a cleanup request before then does not destroy
            // the player.
            MarsCoopManager.CleanupRequest += Cleanup;
            MarsCoopLog.Log(this, "Initialized", MarsCoopLog.LogColor.Green);
        }

        private void Cleanup()
        {
            Destroy(gameObject);
        }

        private void OnDisable()
        {
            // Unsubscribing here means a disabled player no longer reacts to cleanup requests.
            MarsCoopManager.CleanupRequest -= Cleanup;
        }

        private bool initialized = false;

        private GameObject fakePickupModel;

    }
}
