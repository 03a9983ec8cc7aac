using System.Collections.Generic;
using Amazon.S3.Model;
using Veldafen.Models.Controller;

namespace Veldafen.Services.FirmwareUpdate
{
    /// <summary>
    /// Whether the user asked for an update, and the newer bucket files for each controller.
    /// </summary>
    public class FirmwareUpdateInfo
    {
        public bool IsFirmwareUpdateRequiredAndRequested { get; set; }
        public Dictionary<VeldafenController, List<S3Object>> FirmwareFilesToUpdateByController { get; set; }
    }
}
