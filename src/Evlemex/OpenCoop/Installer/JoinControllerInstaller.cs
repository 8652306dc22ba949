/*
 * Pairs IJoinController with JoinController through the base installer's two type arguments.
 */
namespace Evlemex.OpenCoop.Installer
{
    public class JoinControllerInstaller : BaseInstallerFromResolve<IJoinController, JoinController>
    {
    }
}
