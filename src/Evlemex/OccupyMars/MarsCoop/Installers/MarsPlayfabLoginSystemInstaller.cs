/*
 * Wires PlayFab login into the sub-container. The settings installer binds its own entries first.
 * The login system and its facade are then bound as single instances under playFabSystemMode, and
 * PlayFabLoginSystemSettings is resolved as the settings interface under its own mode.
 */
using Evlemex.OpenCoop.Enums;
using Evlemex.OpenCoop.Installer;
using Evlemex.OpenCoop.PlayFab;
using UnityEngine;

namespace Evlemex.OccupyMars.MarsCoop.Installers
{
    public class MarsPlayfabLoginSystemInstaller : BaseMonoBehaviourInstaller
    {
        [SerializeField] [Header("Systems")] private Mode playFabSystemMode;

        [SerializeField] [Header("Systems")] private Mode playFabLobbySystemSettingsMode;
        
        [SerializeField] [Header("Settings")] private PlayFabLoginSystemSettingInstaller playFabLoginSystemSettingInstaller;

        protected override void InstallSystem()
        {
            base.InstallSystem();
            
            // Runs before every binding below, including the resolve of PlayFabLoginSystemSettings
            // at the end.
            playFabLoginSystemSettingInstaller.InstallBindingInSubContainer(subContainer);

            BindContractAndSubstitutionWithModeAsSingle<IPlayFabLoginSystem, MarsPlayfabLoginSystem>(playFabSystemMode);
            BindContractAndSubstitutionWithModeAsSingle<IPlayFabLoginSystemFacade, PlayFabLoginSystemFacade>(playFabSystemMode);

            
            
            BindContractAndSubstitutionWithModeFromResolve<IPlayFabLoginSystemSettings, PlayFabLoginSystemSettings>(playFabLobbySystemSettingsMode);
        }
   
    }
}
