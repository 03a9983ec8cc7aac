/*
 * Sends the ThemeSet command with the given content to a chosen set of controllers. Each reply is
 * parsed into a ThemeSetResponse and gathered in a concurrent bag that InitResponses recreates.
 * After the run the bag is returned as a list. A ConcurrentBag keeps no order, so the responses
 * cannot be matched to the input controllers by position.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Services.Data.Controller;
using Veldafen.Site.Sync.Theme;
using Newtonsoft.Json;

namespace Veldafen.Site.Sync.CloudControllerCommands.ThemeContent
{
    /// <summary>
    /// Sets themes inside veldafen controllers.
    /// </summary>
    /// <seealso cref="CloudControllerCommand" />
    /// <seealso cref="IThemeSetCommand" />
    public class ThemeSetCommand : CloudControllerCommand, IThemeSetCommand
    {
        private ConcurrentBag<ThemeSetResponse> _themeSetResponseBag;
        public ThemeSetCommand(ICloudControllerCommunication cloudControllerCommunication,
            IControllerCommAndData controllerCommAndData) : base(cloudControllerCommunication, controllerCommAndData)
        {
        }

        /// <inheritdoc />
        public async Task<List<ThemeSetResponse>> ThemeSetAsync(List<VeldafenController> controllers, string content)
        {
            // Copies the caller's list into a ConcurrentBag for the base method. A null list
            // throws ArgumentNullException, and repeated controllers stay repeated.
            await ExecuteFor(new ConcurrentBag<VeldafenController>(controllers), content);
            return _themeSetResponseBag.ToList();
        }

        protected override void InitResponses()
        {
            _themeSetResponseBag = new ConcurrentBag<ThemeSetResponse>();
        }

        protected override string GetApiCommand()
        {
            return "ThemeSet";
        }

        protected override void AddToResponses(VeldafenController controller, VeldafenJsonResultBase response)
        {
            var rec = JsonConvert.DeserializeObject<ThemeSetResponse>(response.JsonReturned);
            _themeSetResponseBag.Add(rec);
        }
    }
}
