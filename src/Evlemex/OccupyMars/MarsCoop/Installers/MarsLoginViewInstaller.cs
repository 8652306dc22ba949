/*
 * Login wiring in Host mode: binds MarsLoginController as the ILoginListener and the serialized
 * LoginView as the ILoginView. It then binds ILoginController in the sub-container to
 * MarsLoginController, resolved from that container.
 */
using Evlemex.OpenCoop;
using Evlemex.OpenCoop.Enums;
using Evlemex.OpenCoop.Installer;
using UnityEngine;

namespace Evlemex.OccupyMars.MarsCoop.Installers
{
    public class MarsLoginViewInstaller : BaseMonoBehaviourInstaller
    {
        [SerializeField] LoginView loginView;

        protected override void InstallSystem()
        {
            base.InstallSystem();

            // The mode is fixed to Host here rather than set in the Inspector.
            BindContractAndSubstitutionWithModeFromResolve<ILoginListener, MarsLoginController>(Mode.Host);
            BindContractAndSubstitutionWithModeFromInstance<ILoginView, LoginView>(Mode.Host, loginView);
            
            subContainer.Bind<ILoginController>().To<MarsLoginController>().FromResolve();
        }
    }
}
