// Stand-in for the maker's Fusion.Newtonsoft.Json library (not served): writes decimal and
// nullable decimal values rounded to the given number of places and reads them as they are.
using System;
using Newtonsoft.Json;

namespace Fusion.Newtonsoft.Json.JsonConverters
{
    public class RoundingJsonConverter : JsonConverter
    {
        private readonly int _decimals;

        public RoundingJsonConverter(int decimals)
        {
            _decimals = decimals;
        }

        public override bool CanConvert(Type objectType) => objectType == typeof(decimal) || objectType == typeof(decimal?);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return reader.TokenType == JsonToken.Null ? null : (object)Convert.ToDecimal(reader.Value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            writer.WriteValue(Math.Round((decimal)value, _decimals, MidpointRounding.AwayFromZero));
        }
    }
}
