namespace Evlemex.OpenCoop
{
    public interface IInvitationController
    {
        void Show();

        void Hide();
    }
}
