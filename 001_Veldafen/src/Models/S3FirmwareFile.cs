/*
 * Describes one firmware file by URL and size in bytes; FileName is left out of JSON.
 */
using Newtonsoft.Json;

namespace Veldafen.Models
{
    public class S3FirmwareFile
    {
        public string URL { get; set; }
        public int FileSize { get; set; }
        [JsonIgnore]
        public string FileName { get; set; }
    }
}
