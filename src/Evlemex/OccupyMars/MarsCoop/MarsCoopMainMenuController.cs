/*
 * Controls the main menu through Initialize and Dispose, and chooses a startup path from the lobby
 * settings. Without OnlyMirror, the room manager's online and room scenes are set to the gameplay
 * scene. A batch-mode server then completes the current state and loads the gameplay scene plus
 * any additional scenes, while a normal client loads the offline additional scenes and shows the
 * login. With OnlyMirror, the menu view is shown directly. Each button starts a new root state
 * from its factory.
 */
using Evlemex.OpenCoop;
using Evlemex.OpenCoop.PlayFab;
using Evlemex.OpenCoop.States;
using Pyramid.States;
using Evlemex.OpenCoop.MirrorAsset;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Evlemex.OccupyMars.MarsCoop
{
    public class MarsCoopMainMenuController : MonoBehaviour, IMainMenuController
    {
        public bool autoLogin;

        private IMainMenuView mainMenuView;
        private IRoot rootFacade;
        private IPlayFabLobbySystemSettings playFabLobbySystemSettings;
        private ILoginController loginController;
        private IPlayFabLoginSystemFacade loginSystem;
        private PyramidNetworkRoomManager pyramidNetworkRoomManager;
        
        [Inject]
        public void Inject(IMainMenuView lobbyView, IRoot rootFacade, IPlayFabLobbySystemSettings playFabLobbySystemSettings, PyramidNetworkRoomManager pyramidNetworkRoomManager, ILoginController loginController, IPlayFabLoginSystemFacade loginSystem)
        {
            mainMenuView = lobbyView;
            this.rootFacade = rootFacade;
            this.playFabLobbySystemSettings = playFabLobbySystemSettings;
            this.loginController = loginController;
            this.pyramidNetworkRoomManager = pyramidNetworkRoomManager;
            this.loginSystem = loginSystem;
        }

        public void Initialize()
        {
            if (playFabLobbySystemSettings.OnlyMirror == false)
            {
                // Points both the online scene and the room scene at the gameplay scene, so the
                // gameplay scene serves as both.
                pyramidNetworkRoomManager.onlineScene = pyramidNetworkRoomManager.GameplayScene;
                pyramidNetworkRoomManager.RoomScene = pyramidNetworkRoomManager.GameplayScene;
                // A batch-mode process completes the current state and loads gameplay, returning
                // before any view is shown.
                if (Application.isBatchMode)
                {
                    rootFacade.CompleteCurrentState();
                    SceneManager.LoadSceneAsync(pyramidNetworkRoomManager.GameplayScene);
                    // Additional gameplay scenes are loaded additively only when
                    // LoadAdditonalScenesOnServer is set.
                    if (pyramidNetworkRoomManager.LoadAdditonalScenesOnServer)
                    {
                        foreach (var sceneName in pyramidNetworkRoomManager.GameplayAdditionalScenes)
                        {
                            SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
                        }
                    }
                    return;
                }
                else
                {
                    foreach (var sceneName in pyramidNetworkRoomManager.OfflineAdditionalScenes)
                    {
                        SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
                    }
                }
            }

            // With OnlyMirror the login is skipped and the menu view is shown.
            if (playFabLobbySystemSettings.OnlyMirror == true)
            {
                Show();
                return;
            }
            
            // Reached only without OnlyMirror and outside batch mode.
            loginController.Show();
        }

        /// <summary>
        /// Disposing only hides the menu view.
        /// </summary>
        public void Dispose()
        {
            Hide();
        }
        
        /// <summary>
        /// Each button hands control to a new root state built by the named factory.
        /// </summary>
        public void OnCreateButton()
        {
            rootFacade.CreateNewState<CreateGameStateFactory>();
        }
        public void OnJoinButton()
        {
            rootFacade.CreateNewState<JoinStateFactory>();
        }
        public void OnSearchRoomButton()
        {
            rootFacade.CreateNewState<SearchStateFactory>();
        }
        public void Show()
        {
            mainMenuView.Show();
        }
        public void Hide()
        {
            mainMenuView.Hide();
        }
    }
}
