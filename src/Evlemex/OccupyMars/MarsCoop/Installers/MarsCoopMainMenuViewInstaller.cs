/*
 * After the base install, binds MarsCoopMainMenuController as the IMainMenuListener and the
 * serialized MainMenuView instance as the IMainMenuView, both under the viewMode chosen in the
 * Inspector.
 */
using Evlemex.OpenCoop;
using Evlemex.OpenCoop.Enums;
using Evlemex.OpenCoop.Manager;
using Evlemex.OpenCoop.Installer;
using UnityEngine;

namespace Evlemex.OccupyMars.MarsCoop.Installers
{
    public class MarsCoopMainMenuViewInstaller : BaseMonoBehaviourInstaller
    {
        [SerializeField] private MainMenuView mainMenuView;

        [SerializeField, Header("Views")] protected Mode viewMode;

        protected override void InstallSystem()
        {
            base.InstallSystem();

            BindContractAndSubstitutionWithModeFromResolve<IMainMenuListener, MarsCoopMainMenuController>(viewMode);
            BindContractAndSubstitutionWithModeFromInstance<IMainMenuView, MainMenuView>(viewMode, mainMenuView);
        }        
    }
}
