/*
 * Holds archive metadata that never changes after construction. Both System.Text.Json and
 * Newtonsoft.Json build it through the one constructor, because that constructor carries both
 * JsonConstructor attributes. A null data object or null tags are replaced with empty containers,
 * so readers never see null there.
 */
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using MongoDB.Driver;

namespace Weltetor.Wildcat.Shared.MongoDb
{
    public class MongoDbArchiveMetadata : Abstractions.IArchiveMetadata
    {
        [Newtonsoft.Json.JsonConstructor]
        [JsonConstructor]
        public MongoDbArchiveMetadata(
            Version version,
            string serviceName,
            string typeName,
            JsonObject data,
            IDictionary<string, string> tags,
            DateTime created,
            DateTime modified
        )
        {
            Version = version;
            ServiceName = serviceName;
            TypeName = typeName;
            // UnaccountedForProperties always starts empty and both serializers ignore it, so
            // whatever is put into it is never written out or read back.
            UnaccountedForProperties = new JsonObject();
            Data = data ?? new JsonObject();
            Tags = tags ?? new Dictionary<string, string>();
            Created = created;
            Modified = modified;
        }

        public Version Version { get; }
        public string ServiceName { get; }
        public string TypeName { get; }

        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public JsonObject UnaccountedForProperties { get; }
        public JsonObject Data { get; }
        public IDictionary<string, string> Tags { get; }
        public DateTime Created { get; }
        public DateTime Modified { get; }
    }
}
