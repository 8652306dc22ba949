/*
 * Contract for the search controller; it has only Zenject's Initialize and Dispose calls.
 */
using System;
using Zenject;

namespace Evlemex.OpenCoop
{
    public interface ISearchController : IInitializable, IDisposable
    {
    }
}
