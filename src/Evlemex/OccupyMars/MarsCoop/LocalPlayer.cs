/*
 * Links a locally spawned first-person rig to its networked counterpart. AttachNetworkPlayer gives
 * the local animator sync, FP root, face changer and profile updater their network-side peers, and
 * hands the room player this rig's controller parent and CharacterController. It also points the
 * network transform at this object. It then raises the reference-set event, moves the rig into the
 * gameplay scene unless freeplay is on, and clears a stored velocity. StartPlayer is called only
 * after all of these links are in place.
 */
using Mirror;
using Evlemex.OpenCoop.MirrorAsset;
using PlayerProfile;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;


namespace Evlemex.OccupyMars.MarsCoop
{
    /// <summary>
    /// The class that binds the first person camera and controller to the network player.
    /// </summary>
    public class LocalPlayer : MonoBehaviour
    {
        [SerializeField] private GameObject controllerParent;
        [SerializeField] private Animator animator;
        [SerializeField] private AnimatorSync animatorSync;
        [SerializeField] private CharacterController characterController;
        [SerializeField] private LocalFPRoot localFpRoot;

        [SerializeField] private FacePartsChanger facePartChanger;
        [SerializeField] private ActorProfileUpdater actorProfileUpdater;

        [SerializeField] private VoidEventChannelSO onPlayerRefferenceSet;

        [Inject] private PyramidNetworkRoomManager networkRoomManager;

        public NetworkPlayer NetworkPlayer { get; private set; }

        public LocalFPRoot LocalFpRoot => localFpRoot;

        public void AttachNetworkPlayer(NetworkPlayer networkPlayer)
        {
            NetworkPlayer = networkPlayer;
            animatorSync.Initialize(animator, networkPlayer.Animator, networkPlayer.NetworkAnimator, networkPlayer.NetworkAnimatorController);
            localFpRoot.Initialize(networkPlayer.NetworkFpRoot);
            facePartChanger.SetFaceSynchronization(networkPlayer.FacePartChangerSync);
            actorProfileUpdater.SetProfileSynchronization(networkPlayer.MarsCoopActorProfileUpdater);
            networkPlayer.PyramidNetworkRoomPlayer.ControllersParent = controllerParent;
            networkPlayer.PyramidNetworkRoomPlayer.CharacterController = characterController;

            // The network transform now syncs this rig's transform instead of its own object's.
            networkPlayer.NetworkTransform.target = transform;
            
            onPlayerRefferenceSet?.RaiseEvent();


            // Falls back to a scene search when injection did not supply the room manager, because
            // the scene move below reads GameplayScene from it.
            if (networkRoomManager == null)
            {
                Debug.LogError("network room manager null");
                networkRoomManager = FindObjectOfType<PyramidNetworkRoomManager>();
            }

            // Outside freeplay the rig is moved into the gameplay scene, found by its path, and
            // placed at (0, 5, 0).
            if (!MarsCoopManager.Instance.StartFreeplay)
            {
                SceneManager.MoveGameObjectToScene(this.gameObject, SceneManager.GetSceneByPath(networkRoomManager.GameplayScene));
                transform.position = new Vector3(0, 5, 0);
            }
            
            // Clears the current velocity held by CCDriven before the player is started.
            UltimateSurvivalMod.GameControllerSecond.CCDriven.m_CurrentVelocity = Vector3.zero;
            
            networkPlayer.PyramidNetworkRoomPlayer.StartPlayer();
        }
    }
}
