/*
 * Sends the ThemeClear command with the given content to a chosen set of controllers. Each reply
 * is parsed into a ThemeClearResponse and collected in a concurrent bag that InitResponses
 * recreates. After the run the bag is returned as a list in no particular order, and the list does
 * not record which controller sent each response.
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
    /// Clears themes inside veldafen controllers.
    /// </summary>
    /// <seealso cref="CloudControllerCommand" />
    /// <seealso cref="IThemeClearCommand" />
    public class ThemeClearCommand : CloudControllerCommand, IThemeClearCommand
    {
        private ConcurrentBag<ThemeClearResponse> _themeClearResponseBag;
        public ThemeClearCommand(ICloudControllerCommunication cloudControllerCommunication,
            IControllerCommAndData controllerCommAndData) : base(cloudControllerCommunication, controllerCommAndData)
        {
        }

        /// <inheritdoc />
        public async Task<List<ThemeClearResponse>> ThemeClearAsync(List<VeldafenController> controllers, string content)
        {
             // The caller's list is copied into a ConcurrentBag for the base method. A null list
             // throws ArgumentNullException from the bag constructor, and duplicate controllers
             // are kept as duplicates.
             await ExecuteFor(new ConcurrentBag<VeldafenController>(controllers), content);
            return _themeClearResponseBag.ToList();
        }
        protected override void InitResponses()
        {
            _themeClearResponseBag = new ConcurrentBag<ThemeClearResponse>();
        }

        protected override string GetApiCommand()
        {
            return "ThemeClear";
        }

        protected override void AddToResponses(VeldafenController controller, VeldafenJsonResultBase response)
        {
            var rec = JsonConvert.DeserializeObject<ThemeClearResponse>(response.JsonReturned);
            _themeClearResponseBag.Add(rec);
        }
    }
}
