/*
 * Describes a firmware update of one FirmwareType as a file count and a list of S3 firmware files.
 */
using System;
using System.Collections.Generic;

namespace Veldafen.Models
{
    public class UpdateFirmwareBase
    {
        public FirmwareType Type { get; set; }
        public int NumFiles { get; set; }
        public List<S3FirmwareFile> Files { get; set; }
    }
}
