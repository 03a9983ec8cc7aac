/*
 * Collects checksums from every found controller and returns them as a list of GetAllChecksums
 * values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Veldafen.Models.Controller;
using Veldafen.Site.Sync.Checksums;

namespace Veldafen.Site.Sync.CloudControllerCommands.Checksum
{
    public interface IGetAllChecksumsCommand
    {
        Task<List<GetAllChecksums>> GetAllCheckSumsFromAllControllersFoundAsync();
    }
}
