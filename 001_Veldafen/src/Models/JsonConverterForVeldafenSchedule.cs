/*
 * Shares Json.NET settings that read $-prefixed metadata properties as ordinary data and keep
 * date-like strings as plain strings.
 */
using Newtonsoft.Json;

namespace Veldafen.Models
{
    public class JsonConverterForVeldafenSchedule
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None
        };

    }
}
