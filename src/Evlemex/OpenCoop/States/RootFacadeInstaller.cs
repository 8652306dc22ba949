/*
 * Pairs IRoot with RootFacade through the base installer's two type arguments.
 */
using Evlemex.OpenCoop.Installer;

namespace Evlemex.OpenCoop.States
{
    public class RootFacadeInstaller : BaseInstallerFromResolve<IRoot, RootFacade>
    {
    }
}
