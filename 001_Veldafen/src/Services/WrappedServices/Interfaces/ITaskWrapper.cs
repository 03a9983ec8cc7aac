/*
 * Declares a generic Run that takes an async function and returns its awaitable result.
 */
using System;
using System.Threading.Tasks;

namespace Veldafen.Services.WrappedServices.Interfaces
{
    public interface ITaskWrapper
    {
        Task<T> Run<T>(Func<Task<T>> function);
    }
}
