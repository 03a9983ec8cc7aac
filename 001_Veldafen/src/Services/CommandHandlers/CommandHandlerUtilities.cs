using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Models.Controller;
using Veldafen.Services.CommandHandlers.Interfaces;
using Veldafen.Services.Constants;
using Veldafen.Services.Data.Controller;

namespace Veldafen.Services.CommandHandlers
{
    /// <summary>
    /// Runs one command on every found controller, the way the session's "AllControllers"
    /// commands do.
    /// </summary>
    public class CommandHandlerUtilities : ICommandHandlerUtilities
    {
        private readonly IControllerCommAndData _controllerCommAndData;

        public CommandHandlerUtilities(IControllerCommAndData controllerCommAndData)
        {
            _controllerCommAndData = controllerCommAndData;
        }

        /// <summary>
        /// The controller check and the ping run first, so controllers that have come back are
        /// included. The command then runs on every responding controller at once; one whose
        /// command throws is marked not responding and reported to the user, and an error from
        /// that alert is ignored. Throws when no controller is responding, so the caller can tell
        /// the user that no controllers were found.
        /// </summary>
        public async Task WrapCommand(Func<VeldafenController, Task> wrappedCommand)
        {
            await _controllerCommAndData.CheckForControllersAsync();
            await _controllerCommAndData.PingNonRespondingControllersAsync();

            var respondingControllers = _controllerCommAndData.ControllersFound
                .Where(controller => controller != null && controller.IsResponding)
                .ToList();

            if (respondingControllers.Count == 0)
            {
                throw new InvalidOperationException(AppStrings.NO_CONTROLLERS_DIALOG_MESSAGE);
            }

            var unreachableControllers = new ConcurrentBag<VeldafenController>();

            await Task.WhenAll(respondingControllers.Select(async controller =>
            {
                try
                {
                    await wrappedCommand(controller);
                }
                catch (Exception)
                {
                    controller.IsResponding = false;
                    unreachableControllers.Add(controller);
                }
            }));

            try
            {
                _controllerCommAndData.AlertUserOfPossibleCommunicationErrors(unreachableControllers.ToList());
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
