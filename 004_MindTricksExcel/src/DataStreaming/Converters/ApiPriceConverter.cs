/*
 * Lets Json.NET read values typed as IApiPrice by deserializing them as the concrete ApiPrice. It
 * matches only that exact type, and with CanWrite false, writing uses Json.NET's default
 * behaviour.
 */
using System;
using PririVo.Tricks.Api.Domain.Prices;
using Newtonsoft.Json;

namespace Mind.Tricks.Excel.DataStreaming.Converters
{
    public class ApiPriceConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IApiPrice);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return serializer.Deserialize<ApiPrice>(reader);
        }

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
