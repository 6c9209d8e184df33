/*
 * Newtonsoft converter that reads and writes a value as the concrete class T. Attached as an item
 * converter, it lets a list typed by an interface be filled with T instances, because the
 * interface itself cannot be constructed.
 */
using System;
using Newtonsoft.Json;

namespace PririVo.Tricks.Api.Domain.Converters
{
    internal class ConcreteTypeConverter<T> : JsonConverter<T> where T : class
    {
        public override void WriteJson(JsonWriter writer, T value, JsonSerializer serializer)
        {
            if (value == null)
            {
                return;
            }

            serializer.Serialize(writer, value);
        }

        public override T ReadJson(JsonReader reader, Type objectType, T existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            return serializer.Deserialize<T>(reader);
        }
    }
}
