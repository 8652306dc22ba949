namespace Evlemex.OpenCoop.Installer
{
    /// <summary>
    /// Binds the contract to the substitution the scene holds (a controller on a scene object).
    /// </summary>
    public abstract class BaseInstallerFromResolve<TContract, TSubstitution> : BaseMonoBehaviourInstaller where TSubstitution : TContract
    {
        protected override void InstallSystem()
        {
            base.InstallSystem();

            BindSubstitutionFromHierarchy<TSubstitution>(subContainer);
            subContainer.Bind<TContract>().To<TSubstitution>().FromResolve();
        }
    }
}
