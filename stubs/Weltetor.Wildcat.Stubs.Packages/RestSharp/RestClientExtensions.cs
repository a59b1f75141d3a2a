// Stands in for the package RestSharp.Serializers.NewtonsoftJson (not served for RestSharp 106):
// UseNewtonsoftJson makes a RestSharp client read and write JSON bodies with Newtonsoft.Json.
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp.Serialization;

namespace RestSharp.Serializers.NewtonsoftJson;

public static class RestClientExtensions
{
    public static IRestClient UseNewtonsoftJson(this IRestClient client) =>
        client.UseSerializer(() => new JsonNetSerializer());
}

public class JsonNetSerializer : IRestSerializer
{
    private static readonly JsonSerializerSettings Settings = new()
    {
        ContractResolver = new CamelCasePropertyNamesContractResolver(),
        DefaultValueHandling = DefaultValueHandling.Include,
        TypeNameHandling = TypeNameHandling.None,
        NullValueHandling = NullValueHandling.Ignore,
        Formatting = Formatting.None,
        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
    };

    public string ContentType { get; set; } = "application/json";

    public string[] SupportedContentTypes { get; } =
    {
        "application/json", "text/json", "text/x-json", "text/javascript", "*+json"
    };

    public DataFormat DataFormat => DataFormat.Json;

    public string Serialize(object obj) => obj == null ? null : JsonConvert.SerializeObject(obj, Settings);

    public string Serialize(Parameter parameter) => Serialize(parameter.Value);

    public T Deserialize<T>(IRestResponse response) =>
        string.IsNullOrEmpty(response.Content) ? default : JsonConvert.DeserializeObject<T>(response.Content, Settings);
}
