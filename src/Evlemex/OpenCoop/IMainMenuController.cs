/*
 * Main menu controller: it hears the menu buttons, shows and hides, and follows Zenject's
 * lifecycle.
 */
using System;
using Zenject;

namespace Evlemex.OpenCoop
{
    public interface IMainMenuController : IMainMenuListener, IInitializable, IDisposable
    {
        void Show();

        void Hide();
    }
}
