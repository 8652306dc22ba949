/*
 * Creates the state run by IJoinController through the generic controller state factory.
 */
using Pyramid.States;

namespace Evlemex.OpenCoop.States
{
    public class JoinStateFactory : ControllerStateFactory<IJoinController>
    {
    }
}
