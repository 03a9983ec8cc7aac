using System;
using System.Threading.Tasks;
using Veldafen.Models.Controller;

namespace Veldafen.Services.CommandHandlers.Interfaces
{
    public interface ICommandHandlerUtilities
    {
        /// <summary>
        /// Runs the wrapped command with a VeldafenController supplied by the implementation.
        /// </summary>
        Task WrapCommand(Func<VeldafenController, Task> wrappedCommand);
    }
}
