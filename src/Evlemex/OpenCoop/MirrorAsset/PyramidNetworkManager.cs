using System;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Evlemex.OpenCoop.MirrorAsset
{
    /// <summary>
    /// The game's room manager base: names the scenes loaded beside the gameplay scene and the
    /// offline scene, and tells the client's listeners when the gameplay scene has loaded.
    /// </summary>
    public class PyramidNetworkManager : NetworkRoomManager
    {
        public static event Action onGameSceneFinishedLoadingClient;

        [Header("Additional scenes")]
        public bool LoadAdditonalScenesOnServer;
        public List<string> GameplayAdditionalScenes = new List<string>();
        public List<string> OfflineAdditionalScenes = new List<string>();

        private int notifiedGameSceneHandle;

        public override void OnClientSceneChanged()
        {
            base.OnClientSceneChanged();
            NotifyGameSceneLoaded();
        }

        /// <summary>
        /// A host that starts straight into the gameplay scene connects its client after the scene
        /// has loaded.
        /// </summary>
        public override void OnClientConnect()
        {
            base.OnClientConnect();
            NotifyGameSceneLoaded();
        }

        // Once for each load of the gameplay scene.
        private void NotifyGameSceneLoaded()
        {
            Scene activeScene = SceneManager.GetActiveScene();
            if (activeScene.name != GameplayScene || activeScene.handle == notifiedGameSceneHandle)
            {
                return;
            }

            notifiedGameSceneHandle = activeScene.handle;
            onGameSceneFinishedLoadingClient?.Invoke();
        }

        /// <summary>
        /// The server loads the gameplay scene's additional scenes beside it when it is told to.
        /// </summary>
        public override void OnServerSceneChanged(string sceneName)
        {
            base.OnServerSceneChanged(sceneName);

            if (sceneName == GameplayScene && LoadAdditonalScenesOnServer)
            {
                foreach (string additionalScene in GameplayAdditionalScenes)
                {
                    SceneManager.LoadSceneAsync(additionalScene, LoadSceneMode.Additive);
                }
            }
        }
    }
}
