/*
 * Creates the state run by IPreGameController through the generic controller state factory.
 */
using Pyramid.States;

namespace Evlemex.OpenCoop.States
{
    public class PreGameStateFactory : ControllerStateFactory<IPreGameController>
    {
    }
}
