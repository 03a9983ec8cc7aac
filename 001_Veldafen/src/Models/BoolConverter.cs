using System;
using Newtonsoft.Json;

namespace Veldafen.Models
{
    /// <summary>
    /// A bool that the controller sends and takes as 1 or 0 (a JSON true/false is read too).
    /// </summary>
    public class BoolConverter : JsonConverter
    {
        public override bool CanConvert(Type t) => t == typeof(bool);

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            return reader.TokenType == JsonToken.Boolean ? (bool)reader.Value : Convert.ToInt64(reader.Value) != 0;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((bool)value ? 1 : 0);
        }
    }
}
