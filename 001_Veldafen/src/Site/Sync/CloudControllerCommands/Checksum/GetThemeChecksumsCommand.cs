/*
 * Sends GetThemeChecksums to every controller found and keeps each controller's theme checksums as
 * a list of ushort keyed by that controller. The replies go into a ConcurrentDictionary, which
 * InitResponses recreates. After the run the dictionary is copied into a plain Dictionary for the
 * caller, so the caller's copy does not change if a later run refills the field.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Services.Data.Controller;
using Veldafen.Site.Sync.Checksums;
using Newtonsoft.Json;

namespace Veldafen.Site.Sync.CloudControllerCommands.Checksum
{
    /// <summary>
    /// Retrieves the theme checksums from the Veldafen Controller.
    /// </summary>
    /// <seealso cref="CloudControllerCommand" />
    /// <seealso cref="IGetThemeChecksumsCommand" />
    public class GetThemeChecksumsCommand : CloudControllerCommand, IGetThemeChecksumsCommand
    {
        private ConcurrentDictionary<VeldafenController, List<ushort>> _themeChecksumsByVeldafenController;

        public GetThemeChecksumsCommand(ICloudControllerCommunication cloudControllerCommunication,
            IControllerCommAndData controllerCommAndData) : base(cloudControllerCommunication, controllerCommAndData)
        {
        }

        /// <inheritdoc />
        public async Task<Dictionary<VeldafenController, List<ushort>>> GetThemeCheckSumsFromAllControllersFoundAsync()
        {
            await ExecuteForAllControllers("");
            return _themeChecksumsByVeldafenController.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }
        
        protected override void InitResponses()
        {
            _themeChecksumsByVeldafenController = new ConcurrentDictionary<VeldafenController, List<ushort>>();
        }

        protected override string GetApiCommand()
        {
            return "GetThemeChecksums";
        }

        /// <summary>
        /// TryAdd keeps the first entry for a controller. A second reply for the same key is
        /// dropped without any error, because the false return value is ignored.
        /// </summary>
        protected override void AddToResponses(VeldafenController controller, VeldafenJsonResultBase response)
        {
            var themeChecksums = JsonConvert.DeserializeObject<GetThemeChecksums>(response.JsonReturned);

            _themeChecksumsByVeldafenController.TryAdd(controller, themeChecksums.Checksums.ToList());
        }
    }
}
