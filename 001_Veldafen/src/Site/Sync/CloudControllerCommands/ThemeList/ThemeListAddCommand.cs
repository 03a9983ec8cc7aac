/*
 * Sends the "ThemeListAdd" command with the given content to a set of controllers and parses each
 * controller's JSON reply into a ThemeListAddResponse. Replies collect in a bag that InitResponses
 * creates and AddToResponses fills, and ThemeListAddAsync returns them as a list after awaiting
 * ExecuteFor.
 */
using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Services.Data.Controller;
using Veldafen.Site.Sync.Theme;
using Newtonsoft.Json;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Veldafen.Site.Sync.CloudControllerCommands.ThemeList {
    public class ThemeListAddCommand : CloudControllerCommand, IThemeListAddCommand {

        private  ConcurrentBag<ThemeListAddResponse> _themeListAddResponseBag;

        public ThemeListAddCommand(ICloudControllerCommunication cloudControllerCommunication, IControllerCommAndData controllerCommAndData) :
            base(cloudControllerCommunication, controllerCommAndData) {
        }

        public async Task<List<ThemeListAddResponse>> ThemeListAddAsync(List<VeldafenController> controllers, string content) {
            await ExecuteFor(new ConcurrentBag<VeldafenController>(controllers), content);
            // The field stays null until InitResponses runs, and bag order is not guaranteed, so
            // this list need not match the order of controllers.
            return _themeListAddResponseBag.ToList();
        }

        protected override void InitResponses() {
            _themeListAddResponseBag = new ConcurrentBag<ThemeListAddResponse>();
        }

        protected override string GetApiCommand() {
            return "ThemeListAdd";
        }

        protected override void AddToResponses(VeldafenController controller, VeldafenJsonResultBase response) {
            // The controller argument is not kept, so a response carries only what its JSON holds.
            ThemeListAddResponse themeListAddResponse = JsonConvert.DeserializeObject<ThemeListAddResponse>(response.JsonReturned);
            _themeListAddResponseBag.Add(themeListAddResponse);
        }
    }
}
