/*
 * Starts async work on the thread pool through ITaskWrapper.
 */
using System;
using System.Threading.Tasks;
using Veldafen.Services.WrappedServices.Interfaces;

namespace Veldafen.Services.WrappedServices
{
    public class TaskWrapper : ITaskWrapper
    {
        public Task<T> Run<T>(Func<Task<T>> function)
        {
            // Task.Run unwraps the inner task, so the result completes when the function's task
            // does.
            return Task.Run(function);
        }
    }
}
