/*
 * Contract for the pre-game controller; it has only Zenject's Initialize and Dispose calls.
 */
using System;
using Zenject;

namespace Evlemex.OpenCoop
{
    public interface IPreGameController : IInitializable, IDisposable
    {
    }
}
