/*
 * Contract for the invitation controller: it can be shown, hidden and disposed.
 */
using System;

namespace Evlemex.OpenCoop
{
    public interface IInvitationController : IDisposable
    {
        void Show();

        void Hide();
    }
}
