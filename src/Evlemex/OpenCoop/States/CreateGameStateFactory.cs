/*
 * Creates the state run by ICreateGameController through the generic controller state factory.
 */
using Pyramid.States;

namespace Evlemex.OpenCoop.States
{
    public class CreateGameStateFactory : ControllerStateFactory<ICreateGameController>
    {
    }
}
