/*
 * Pairs ICreateGameController with CreateGameController through the base installer's two type
 * arguments.
 */
namespace Evlemex.OpenCoop.Installer
{
    public class CreateGameControllerInstaller : BaseInstallerFromResolve<ICreateGameController, CreateGameController>
    {
    }
}
