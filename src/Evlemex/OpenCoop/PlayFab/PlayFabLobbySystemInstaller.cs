/*
 * Installs the lobby system into the sub-container from this component's inspector fields. The
 * settings instance is bound for IPlayFabLobbySystemSettings according to the chosen mode. The
 * facade is added as a single instance only when that mode is active.
 */
using Evlemex.OpenCoop.Enums;
using Evlemex.OpenCoop.Installer;
using UnityEngine;

namespace Evlemex.OpenCoop.PlayFab
{
    public class PlayFabLobbySystemInstaller : BaseMonoBehaviourInstaller
    {
        [SerializeField] [Header("Systems")] private Mode playFabLobbySystemMode;

        [SerializeField] [Header("Settings")] private PlayFabLobbySystemSettings playFabLobbySystemSettings = new PlayFabLobbySystemSettings();

        protected override void InstallSystem()
        {
            base.InstallSystem();

            BindContractAndSubstitutionWithModeFromInstance<IPlayFabLobbySystemSettings, PlayFabLobbySystemSettings>(playFabLobbySystemMode, playFabLobbySystemSettings);

            // Bound to all its interfaces so that the context disposes it (it leaves PlayFab's events).
            if (IsModeActive(playFabLobbySystemMode))
            {
                subContainer.BindInterfacesTo<PlayFabLobbySystemFacade>().AsSingle();
            }
        }
    }
}
