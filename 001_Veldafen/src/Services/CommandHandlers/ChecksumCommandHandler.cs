using System.Threading.Tasks;
using Veldafen.Models.Controller;
using Veldafen.Services.CommandHandlers.Interfaces;
using Veldafen.Services.Constants;
using Veldafen.Services.ControllerCommunication;
using Veldafen.Services.ControllerCommunication.Service;
using Prism.Events;

namespace Veldafen.Services.CommandHandlers
{
    /// <summary>
    /// Reads a controller's checksums (group, colour, colour wheel, theme and schedule lists).
    /// </summary>
    public class ChecksumCommandHandler : ControllerCommunicationBase, IChecksumCommandHandler
    {
        public ChecksumCommandHandler(IVeldafenHttpUtilities veldafenHttpClient, IEventAggregator eventAggregator)
            : base(veldafenHttpClient, eventAggregator)
        {
        }

        /// <summary>
        /// Returns the controller's reply as it came, e.g. {"Status":0,"GroupList":1234,...}, for
        /// the caller to parse. A missing controller, IP address or port gives null without a
        /// call, and a call that failed after its retries gives whatever text it left (often
        /// null), which the caller's parse then rejects.
        /// </summary>
        public async Task<string> GetAllChecksums(VeldafenController controller)
        {
            if (Utilities.ContainsNullValues(controller, controller?.IpAddress, controller?.Port))
            {
                return null;
            }

            var veldafenResults = await PostCommandToControllerAsync(controller, ApiCommands.GET_ALL_CHECKSUMS, string.Empty);
            return veldafenResults.JsonReturned;
        }
    }
}
