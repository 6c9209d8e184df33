// Stand-in for the RestSharp.Serializers.Newtonsoft.Json package (not served): a RestSharp 106
// serializer and deserializer that hands on to the given Json.NET serializer.
using System.IO;
using Newtonsoft.Json;
using RestSharp.Deserializers;

namespace RestSharp.Serializers.Newtonsoft.Json
{
    public class NewtonsoftJsonSerializer : ISerializer, IDeserializer
    {
        private readonly JsonSerializer _serializer;

        public NewtonsoftJsonSerializer(JsonSerializer serializer)
        {
            _serializer = serializer;
        }

        public string ContentType { get; set; } = "application/json";

        public string Serialize(object obj)
        {
            using (var writer = new StringWriter())
            {
                _serializer.Serialize(writer, obj);
                return writer.ToString();
            }
        }

        public T Deserialize<T>(IRestResponse response)
        {
            using (var reader = new JsonTextReader(new StringReader(response.Content)))
            {
                return _serializer.Deserialize<T>(reader);
            }
        }
    }
}
