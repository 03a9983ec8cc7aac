/*
 * Base for commands that post one API command to a set of controllers at once and collect each
 * reply. A run calls InitResponses, then for every qualifying controller posts GetApiCommand with
 * the given content and hands the reply to AddToResponses; subclasses own the response storage and
 * decide what a reply means.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Services.Data.Controller;
using Veldafen.Site.Sync.Checksums;

namespace Veldafen.Site.Sync.CloudControllerCommands
{
    public abstract class CloudControllerCommand
    {
        private readonly ICloudControllerCommunication _cloudControllerCommunication;
        private readonly IControllerCommAndData _controllerCommAndData;

        protected CloudControllerCommand(
            ICloudControllerCommunication cloudControllerCommunication, 
            IControllerCommAndData controllerCommAndData)
        {
            _cloudControllerCommunication = cloudControllerCommunication;
            _controllerCommAndData = controllerCommAndData;
        }

        protected abstract void InitResponses();
        protected abstract string GetApiCommand();
        protected abstract void AddToResponses(VeldafenController controller, VeldafenJsonResultBase response);

        /// <summary>
        /// Targets the shared ControllersFound bag as it stands when the call starts.
        /// </summary>
        protected async Task ExecuteForAllControllers(string content = "")
        {
            await ExecuteFor(_controllerCommAndData.ControllersFound, content);
        }

        protected async Task ExecuteFor(ConcurrentBag<VeldafenController> controllersToSendCommandTo, string content = "")
        {
            // Runs before any request is sent, so a subclass can reset what an earlier run
            // collected; with an empty bag this reset is all that happens.
            InitResponses();

            // Classic Veldafen controllers (below Lxzdc) are skipped and add no response;
            // AddToResponses can be called from several tasks at once.
            await Task.WhenAll(controllersToSendCommandTo.Select(async controller =>
            {
                if (controller.VeldafenControllerType >= ControllerType.Lxzdc)
                {
                    // If a post throws, Task.WhenAll still waits for the other controllers before
                    // rethrowing, and replies already added stay in the subclass's store.
                    var response = await _cloudControllerCommunication.PostCommandAsync(controller, GetApiCommand(), content);
                    AddToResponses(controller, response);
                }
            }));
        }
    }
}
