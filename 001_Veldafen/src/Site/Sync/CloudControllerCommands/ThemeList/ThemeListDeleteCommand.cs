/*
 * Sends the ThemeListDelete command with the given content to the chosen controllers. Each reply's
 * JSON is parsed into a ThemeListDeleteResponse and added to a concurrent bag that InitResponses
 * recreates. After the run the bag is handed back as a list. The list follows no particular order
 * and does not say which controller produced each response.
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

namespace Veldafen.Site.Sync.CloudControllerCommands.ThemeList
{
    /// <summary>
    /// Deletes theme lists inside veldafen controllers.
    /// </summary>
    /// <seealso cref="CloudControllerCommand" />
    /// <seealso cref="IThemeListDeleteCommand" />
    public class ThemeListDeleteCommand : CloudControllerCommand, IThemeListDeleteCommand
    {
        private ConcurrentBag<ThemeListDeleteResponse> _themeListDeleteResponseBag;
        public ThemeListDeleteCommand(ICloudControllerCommunication cloudControllerCommunication,
            IControllerCommAndData controllerCommAndData) : base(cloudControllerCommunication, controllerCommAndData)
        {
        }

        /// <inheritdoc />
        public async Task<List<ThemeListDeleteResponse>> ThemeListDeleteAsync(List<VeldafenController> controllers,
            string content)
        {
            // Wraps the caller's list in a ConcurrentBag for the base method. A null list makes
            // the bag constructor throw ArgumentNullException, and duplicate entries are kept.
            await ExecuteFor(new ConcurrentBag<VeldafenController>(controllers), content);
            return _themeListDeleteResponseBag.ToList();
        }

        protected override void InitResponses()
        {
            _themeListDeleteResponseBag = new ConcurrentBag<ThemeListDeleteResponse>();
        }

        protected override string GetApiCommand()
        {
            return "ThemeListDelete";
        }

        protected override void AddToResponses(VeldafenController controller, VeldafenJsonResultBase response)
        {
            var rec = JsonConvert.DeserializeObject<ThemeListDeleteResponse>(response.JsonReturned);
            _themeListDeleteResponseBag.Add(rec);
        }
    }
}
