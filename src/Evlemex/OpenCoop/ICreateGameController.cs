/*
 * Contract for the create-game controller; it adds nothing to Zenject's Initialize and Dispose.
 */
using System;
using Zenject;

namespace Evlemex.OpenCoop
{
    public interface ICreateGameController : IInitializable, IDisposable
    {
    }
}
