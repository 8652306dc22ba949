using Evlemex.OpenCoop.Enums;
using UnityEngine;
using Zenject;

namespace Evlemex.OpenCoop.Installer
{
    /// <summary>
    /// Base of the co-op installers: InstallSystem binds into the context's container, and the
    /// helpers bind a contract to its substitution only for the process the mode names.
    /// </summary>
    public abstract class BaseMonoBehaviourInstaller : MonoInstaller
    {
        protected DiContainer subContainer;

        public override void InstallBindings()
        {
            subContainer = Container;
            InstallSystem();
        }

        protected virtual void InstallSystem()
        {
        }

        protected static bool IsModeActive(Mode mode)
        {
            return mode == Mode.Server ? Application.isBatchMode : !Application.isBatchMode;
        }

        /// <summary>
        /// The contract resolves to the substitution; the substitution, if nothing bound it yet, is
        /// the one found in the loaded scenes.
        /// </summary>
        protected void BindContractAndSubstitutionWithModeFromResolve<TContract, TSubstitution>(Mode mode) where TSubstitution : TContract
        {
            if (!IsModeActive(mode))
            {
                return;
            }

            BindSubstitutionFromHierarchy<TSubstitution>(subContainer);
            subContainer.Bind<TContract>().To<TSubstitution>().FromResolve();
        }

        protected void BindContractAndSubstitutionWithModeFromInstance<TContract, TSubstitution>(Mode mode, TSubstitution instance) where TSubstitution : TContract
        {
            if (!IsModeActive(mode))
            {
                return;
            }

            subContainer.Bind<TContract>().FromInstance(instance);
        }

        protected void BindContractAndSubstitutionWithModeAsSingle<TContract, TSubstitution>(Mode mode) where TSubstitution : TContract
        {
            if (!IsModeActive(mode))
            {
                return;
            }

            subContainer.Bind<TContract>().To<TSubstitution>().AsSingle();
        }

        internal static void BindSubstitutionFromHierarchy<TSubstitution>(DiContainer container)
        {
            if (!container.HasBinding<TSubstitution>())
            {
                container.Bind<TSubstitution>().FromComponentInHierarchy().AsSingle();
            }
        }
    }
}
