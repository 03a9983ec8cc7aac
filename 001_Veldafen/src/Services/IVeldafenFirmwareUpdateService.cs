/*
 * Reads firmware versions from all controllers and from AWS, and sends firmware updates.
 * SendFirmwareUpdatesToControllersAsync takes no input, while the WithExistingDict variant takes a
 * caller-built map from each controller to the S3 objects to send to it.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using Amazon.S3.Model;
using Veldafen.Models;
using Veldafen.Models.Controller;
using Veldafen.Services.FirmwareUpdate;

namespace Veldafen.Services
{
    public interface IVeldafenFirmwareUpdateService
    {
        Task SendFirmwareUpdatesToControllersWithExistingDictAsync(Dictionary<VeldafenController, List<S3Object>> controllersToBeUpdatedDict);
        Task<FirmwareUpdateInfo> GetFirmwareUpdateInfo();
        VeldafenFirmware GetLastAwsFirmwareVersions();
        Task<ConcurrentDictionary<VeldafenController, VeldafenFirmware>> GetFirmwareVersionsForAllControllersAsync();
        Task SendFirmwareUpdatesToControllersAsync();
    }
}
