/*
 * Creates the state run by ISearchController through the generic controller state factory.
 */
using Pyramid.States;

namespace Evlemex.OpenCoop.States
{
    public class SearchStateFactory : ControllerStateFactory<ISearchController>
    {
    }
}
