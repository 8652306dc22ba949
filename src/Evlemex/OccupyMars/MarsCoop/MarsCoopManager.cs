/*
 * Keeps one persistent coop controller alive across scene loads and exposes session state and
 * lazily resolved player and network references to other code. Awake registers the static
 * instance, so the static CoopActive and CoopButtonActive return false until then. In freeplay
 * mode, Start subscribes a one-shot handler to the client's game-scene-loaded event; otherwise it
 * disables the event processor. The coop button sets the coop flag and loads the coop menu scene,
 * and returning to the main menu disconnects, raises CleanupRequest and clears that flag.
 */
using Mirror;
using PlayFab.Multiplayer;
using Evlemex.OpenCoop.MirrorAsset;
using Evlemex.OccupyMars;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
namespace Evlemex.OccupyMars.MarsCoop
{
    public class MarsCoopManager : MonoBehaviour
    {
        /// <summary>
        /// Overwritten by each Awake, so the most recently awakened manager becomes the instance.
        /// </summary>
        private static MarsCoopManager instance;

        public static MarsCoopManager Instance
        {
            get
            {
                return instance;
            }
        }

        [SerializeField]
        private PlayfabMultiplayerEventProcessor coopEventProcessor;

        [SerializeField]
        private bool coopButtonActive;

        [SerializeField]
        private bool startFreeplay;

        public static event Action CleanupRequest;

        private LocalPlayer localPlayer;

        private NetworkBuildingsHelper networkBuildingsHelper;

        private Action onLocalPlayerCreated;

        public LocalPlayer LocalPlayer
        {
            get
            {
                // Cached once found; while GameController has no local player this returns null
                // and retries on the next access.
                if (localPlayer != null)
                {
                    return localPlayer;
                }
                else if (UltimateSurvival.GameController.LocalPlayer == null)
                {
                    return null;
                }

                localPlayer = UltimateSurvival.GameController.LocalPlayer.GetComponent<LocalPlayer>();
                return localPlayer;
            }
        }

        private RockManagerCoop rockManagerCoop;
        public NetworkBuildingsHelper NetworkBuildingsHelper
        {
            get
            {
                // The scene is searched again on every access until a helper is found, then the
                // result is cached.
                if (networkBuildingsHelper == null)
                {
                    networkBuildingsHelper = FindObjectOfType<NetworkBuildingsHelper>();
                }
                return networkBuildingsHelper;
            }
        }

        private NetworkPlayer networkPlayer;

        public NetworkPlayer NetworkPlayer
        {
            get
            {
                // Reading the LocalPlayer property here fills the localPlayer field that the
                // assignment below reads directly.
                if (LocalPlayer == null || LocalPlayer.NetworkPlayer == null)
                {
                    return null;
                }

                if (networkPlayer == null)
                {
                    networkPlayer = localPlayer.NetworkPlayer;
                }

                return networkPlayer;
            }
        }

        public static bool CoopActive
        {
            get
            {
                // Lets callers query coop state before any manager has run Awake, answering false
                // instead of throwing.
                if (Instance == null)
                {
                    return false;
                }

                return Instance.IsInCoopScene;
            }
        }
        public static bool CoopButtonActive
        {
            get
            {
                if (Instance == null)
                {
                    return false;
                }

                return Instance.coopButtonActive;
            }
        }

        private void Awake()
        {
            // Keeps this object and its cached references through SceneManager loads, such as the
            // coop menu load below.
            DontDestroyOnLoad(this);
            instance = this;
        }

        private void Start()
        {
            if (startFreeplay)
            {
                // Subscribed only in freeplay mode; the handler removes itself after its first
                // call.
                PyramidNetworkManager.onGameSceneFinishedLoadingClient += OnGameplaySceneLoaded;
            }
            else
            {
                if (coopEventProcessor != null)
                {
                    coopEventProcessor.enabled = false;
                }
            }
        }

        public bool StartFreeplay => startFreeplay;

        private MarsCoopOutpostManager outpostManager;

        public MarsCoopOutpostManager OutpostManager
        {
            get => outpostManager;
            set => outpostManager = value;
        }

        public RockManagerCoop RockManagerCoop { get => rockManagerCoop; set => rockManagerCoop = value; }

        public bool IsInCoopScene { get; set; }

        public void Cleanup()
        {
            CleanupRequest?.Invoke();
        }

        public void OnCoopBTNClicked()
        {
            // Set before the load so CoopActive already reads true in the coop menu scene.
            IsInCoopScene = true;
            SceneManager.LoadScene("MarsCoopMainMenuScene");
        }

        public void OnReturnToMainMenu()
        {
            if (NetworkClient.isConnected)
            {
                NetworkClient.Disconnect();
            }

            // Runs after the disconnect, so CleanupRequest subscribers see the client already
            // disconnected.
            Cleanup();
            IsInCoopScene = false;
        }

        public void OnGameplaySceneLoaded()
        {
            DataManager.Instance.NewFreePlayAdditive();
            // Unsubscribing here means only the first game-scene load starts additive freeplay.
            PyramidNetworkManager.onGameSceneFinishedLoadingClient -= OnGameplaySceneLoaded;
        }
    }
}
