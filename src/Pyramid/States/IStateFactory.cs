/*
 * Contract for making a state from a Zenject container.
 */
using Zenject;

namespace Pyramid.States
{
    public interface IStateFactory
    {
        IState Create(DiContainer container);
    }
}
