/*
 * Lets Json.NET read values typed as IApiForecastPrice by deserializing them as the concrete
 * ApiForecastPrice. It matches only that exact interface type, and CanWrite is false, so
 * serialization falls back to Json.NET's default handling.
 */
using System;
using PririVo.Tricks.Api.Domain.Prices;
using Newtonsoft.Json;

namespace Mind.Tricks.Excel.DataStreaming.Converters
{
    public class ApiForecastPriceConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IApiForecastPrice);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return serializer.Deserialize<ApiForecastPrice>(reader);
        }

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
