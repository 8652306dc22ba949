/*
 * Creates the state run by IMainMenuController through the generic controller state factory.
 */
using Pyramid.States;

namespace Evlemex.OpenCoop.States
{
    public class MainMenuStateFactory : ControllerStateFactory<IMainMenuController>
    {
    }
}
