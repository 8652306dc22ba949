/*
 * Contract for the join controller; it has only Zenject's Initialize and Dispose calls.
 */
using System;
using Zenject;

namespace Evlemex.OpenCoop
{
    public interface IJoinController : IInitializable, IDisposable
    {
    }
}
