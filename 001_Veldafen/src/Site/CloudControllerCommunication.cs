/*
 * Lets callers send an API command with a content string to one controller through the
 * ICloudControllerCommunication interface. It does this by passing the call straight to
 * PostCommandToControllerAsync in ControllerCommunicationBase, which is also the only user of the
 * injected HTTP utilities and event aggregator.
 */
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Services.ControllerCommunication;
using Veldafen.Services.ControllerCommunication.Service;
using Prism.Events;

namespace Veldafen.Site
{
    public class CloudControllerCommunication : ControllerCommunicationBase, ICloudControllerCommunication
    {
        public CloudControllerCommunication(
            IVeldafenHttpUtilities veldafenHttpClient,
            IEventAggregator eventAggregator)
            : base(veldafenHttpClient, eventAggregator)
        {
        }

        /// <summary>
        /// Unless the caller passes a count, five attempts are requested.
        /// </summary>
        public async Task<VeldafenJsonResultBase> PostCommandAsync(
            VeldafenController controller,
            string apiCommand,
            string content,
            int attempts = 5)
        {
            return await PostCommandToControllerAsync(controller, apiCommand, content, attempts);
        }
    }
}
