/*
 * Turns a JSON object with "type" and "items" fields into an ApiReferenceData whose items are each
 * read as the concrete class chosen by that type. ReadJson checks that both fields exist, parses
 * "type" into ApiReferenceDataType, and asks GetTypeOfReferenceData which class to use for every
 * element of "items". Writing is switched off, so Json.NET serializes ApiReferenceData without
 * this converter.
 */
using PririVo.Tricks.Api.Domain.References.ReferencesData;
using PririVo.Tricks.Data.Domain.Models.References;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace PririVo.Tricks.Api.Domain.References
{
    public class ApiReferenceDataJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(ApiReferenceData);

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Loading the whole object first lets the two fields be looked up in any order.
            JObject jObject = JObject.Load(reader);

            JToken typeToken = jObject["type"];
            JToken itemsToken = jObject["items"];

            if (typeToken == null)
            {
                throw new JsonSerializationException("'type' field is mandatory.");
            }

            if (itemsToken == null)
            {
                throw new JsonSerializationException("'items' field is mandatory.");
            }

            // The parse is case-sensitive, so "Currency" is accepted and "currency" is rejected; a
            // numeric string such as "42" also parses, even with no named member.
            if (!Enum.TryParse(typeToken.Value<string>(), out ApiReferenceDataType referenceType))
            {
                throw new JsonSerializationException("Unexpected reference type:" + typeToken);
            }

            Type referenceClrType = GetTypeOfReferenceData(referenceType);

            // Each element is read with the same serializer, so its settings and converters still
            // apply; an empty "items" array gives an empty Items.
            ReferenceData[] items = itemsToken.Select(jsonItem => (ReferenceData)jsonItem.ToObject(referenceClrType, serializer)).ToArray();

            return new ApiReferenceData
            {
                Type = referenceType,
                Items = items
            };
        }

        /// <summary>
        /// With this false, Json.NET does not call this converter when writing, so WriteJson is not
        /// reached through the serializer.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        private static Type GetTypeOfReferenceData(ApiReferenceDataType referenceDataType)
        {
            switch (referenceDataType)
            {
                case ApiReferenceDataType.Currency: return typeof(ApiCurrencyReferenceData);
                case ApiReferenceDataType.UnitOfMeasure: return typeof(ApiUnitOfMeasureReferenceData);
                case ApiReferenceDataType.Location: return typeof(ApiLocationReferenceData);
                case ApiReferenceDataType.Product: return typeof(ApiProductReferenceData);
                case ApiReferenceDataType.Source: return typeof(ApiSourceReferenceData);
                case ApiReferenceDataType.Incoterm: return typeof(ApiIncotermReferenceData);
                case ApiReferenceDataType.Commodity: return typeof(ApiCommodityReferenceData);
                case ApiReferenceDataType.CalendarType: return typeof(ApiCalendarTypeReferenceData);
                case ApiReferenceDataType.PriceCalculationType: return typeof(ApiPriceCalculationTypeReferenceData);
                // Values with no mapping, including numeric ones, make every item a plain
                // ReferenceData.
                default: return typeof(ReferenceData);
            }
        }
    }
}
