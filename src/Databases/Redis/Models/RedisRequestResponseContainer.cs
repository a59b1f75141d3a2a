using Newtonsoft.Json.Linq;
using Weltetor.Wildcat.Shared.Cache.Services.ResponseCache;

namespace Weltetor.Wildcat.Shared.Databases.Redis.Models
{
    /// <summary> A JSON container for persisting request/response pairs with Newtonsoft.Json.Linq.JObject. </summary>
    public class RedisRequestResponseContainer : RedisBaseContainer
    {
        /// <summary> The default constructor. </summary>
        public RedisRequestResponseContainer() { }
        /// <summary>A constructor that takes an ICacheableResponse to populate the Data.</summary>
        public RedisRequestResponseContainer(ICacheableResponse response)
        {
            // Uses the shared Newtonsoft settings so the stored JSON matches what the Redis layer
            // reads back.
            Data = JObject.FromObject(response, Newtonsoft.Json.JsonSerializer.Create(RedisJsonSerializerSettings.Newtonsoft));
            // The runtime type's full name is stored so the concrete response type can be
            // identified later. It is the actual type, not the interface.
            Type = response.GetType().FullName;
        }

        /// <summary>C# object modelled with Newtonsoft.Json.Linq.JObject type that mutates and contains the values of a request or response.</summary>
        public JObject Data { get; set; }
    }
}
