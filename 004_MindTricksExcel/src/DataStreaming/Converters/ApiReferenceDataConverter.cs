/*
 * Reads ApiReferenceData by loading the JSON object into a JObject, parsing its "type" string into
 * ApiReferenceDataType, and deserializing each entry of "items" as the concrete reference-data
 * class for that type. Writing is disabled, so serialization uses the default handling.
 */
using System;
using System.Collections.Generic;
using PririVo.Tricks.Api.Domain.References;
using PririVo.Tricks.Data.Domain.Models.References;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Mind.Tricks.Excel.DataStreaming.Converters
{
    public class ApiReferenceDataConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ApiReferenceData);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jo = JObject.Load(reader);

            ApiReferenceData target = new ApiReferenceData();

            // Enum.TryParse is case-sensitive here and also accepts numeric strings, even ones
            // that match no named value.
            if (!Enum.TryParse(jo["type"].ToString(), out ApiReferenceDataType type))
            {
                throw new JsonSerializationException("Unexpected type:" + jo["type"]);
            }
            target.Type = type;

            List<ReferenceData> items = new List<ReferenceData>();

            // Each entry in "items" must be a JSON object for the cast to succeed. Types other
            // than Currency and UnitOfMeasure add nothing, which leaves Items empty.
            foreach (JObject item in jo["items"])
            {
                switch (target.Type)
                {
                    case ApiReferenceDataType.Currency:
                        // Passing the serializer keeps its settings and converters for the nested
                        // objects.
                        items.Add(item.ToObject<CurrencyReferenceData>(serializer));
                        break;
                    case ApiReferenceDataType.UnitOfMeasure:
                        items.Add(item.ToObject<UnitOfMeasureReferenceData>(serializer));
                        break;
                }
            }

            target.Items = items;

            return target;
        }

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
