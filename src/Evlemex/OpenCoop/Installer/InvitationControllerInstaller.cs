/*
 * Pairs IInvitationController with InvitationController through the base installer's two type
 * arguments.
 */
namespace Evlemex.OpenCoop.Installer
{
    public class InvitationControllerInstaller : BaseInstallerFromResolve<IInvitationController, InvitationController>
    {
    }
}
