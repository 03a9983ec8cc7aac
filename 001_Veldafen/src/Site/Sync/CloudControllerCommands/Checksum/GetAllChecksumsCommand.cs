/*
 * Sends the GetAllChecksums command, with empty content, to every controller the base class finds.
 * Each reply's JSON is parsed into a GetAllChecksums record and collected in a concurrent bag.
 * InitResponses starts a fresh bag, and after the run the method copies the bag into a list. The
 * list says nothing about which controller sent each record, and a ConcurrentBag keeps no order.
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
    /// Retrieves all the checksum from the Veldafen Controller.
    /// </summary>
    /// <seealso cref="CloudControllerCommand" />
    /// <seealso cref="IGetAllChecksumsCommand" />
    public class GetAllChecksumsCommand : CloudControllerCommand, IGetAllChecksumsCommand
    {
        /// <summary>
        /// A ConcurrentBag is used so that replies can be added from several threads without
        /// locking.
        /// </summary>
        private ConcurrentBag<GetAllChecksums> _getAllChecksumsBag;
        public GetAllChecksumsCommand(ICloudControllerCommunication cloudControllerCommunication,
            IControllerCommAndData controllerCommAndData) : base(cloudControllerCommunication, controllerCommAndData)
        {
        }

        /// <inheritdoc />
        public async Task<List<GetAllChecksums>> GetAllCheckSumsFromAllControllersFoundAsync()
        {
            await ExecuteForAllControllers("");
            return _getAllChecksumsBag.ToList();
        }

        protected override void InitResponses()
        {
            _getAllChecksumsBag = new ConcurrentBag<GetAllChecksums>();
        }

        protected override string GetApiCommand()
        {
            return "GetAllChecksums";
        }

        protected override void AddToResponses(VeldafenController controller, VeldafenJsonResultBase response)
        {
            var rec = JsonConvert.DeserializeObject<GetAllChecksums>(response.JsonReturned);
            _getAllChecksumsBag.Add(rec);
        }
    }
}
