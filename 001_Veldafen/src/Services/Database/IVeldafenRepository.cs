/*
 * Declares persistence for controllers and their checksums. Controllers are saved, listed and
 * deleted whole. Checksums are stored per site GUID, controller name and checksum type, read per
 * controller, and deleted per site, optionally narrowed to one type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Veldafen.Models.Controller;
using Veldafen.Models.Controller.Data;

namespace Veldafen.Services.Database
{
    public interface IVeldafenRepository
    {
        /// <summary>
        /// Returns the controller's local ID, or -1 for a null controller.
        /// </summary>
        Task<int> SaveVeldafenControllerToDatabase(VeldafenController veldafenController);

        Task<IList<VeldafenController>> GetAllControllersFromDatabase();

        Task DeleteControllerFromDatabaseAsync(VeldafenController controllerToDelete);

        /// <summary>
        /// Each checksum is an unsigned 16-bit value, matching the ushort lists the theme checksum
        /// command returns.
        /// </summary>
        Task SaveVeldafenControllerChecksumsToDatabase(string siteGuid, string controllerName, string checksumType, ushort checksum);

        Task<List<VeldafenControllerChecksums>> GetAllVeldafenControllerChecksumsForAControllerFromDatabase(string siteGuid, string controllerName);

        Task DeleteAllVeldafenControllerChecksumsForASiteAndChecksumTypeFromDatabase(string siteGuid, string checksumType);

        Task DeleteAllVeldafenControllerChecksumsForASiteFromDatabase(string siteGuid);
    }
}
