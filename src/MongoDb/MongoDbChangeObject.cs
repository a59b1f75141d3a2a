/*
 * Wraps one MongoDB change stream event as IMongoDbChangeObject. Every property is worked out from
 * the wrapped event each time it is read.
 */
using System.Text.Json.Nodes;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using MongoDB.Driver;

namespace Weltetor.Wildcat.Shared.MongoDb
{
    internal class MongoDbChangeObject : IMongoDbChangeObject
    {
        private readonly ChangeStreamDocument<JsonNode> _item;

        public MongoDbChangeObject(ChangeStreamDocument<JsonNode> item)
        {
            _item = item;
        }

        /// <summary>
        /// A missing namespace part gives an empty string instead of null.
        /// </summary>
        public string CollectionName => _item?.CollectionNamespace?.CollectionName ?? string.Empty;
        public string DatabaseName => _item.CollectionNamespace?.DatabaseNamespace?.DatabaseName ?? string.Empty;
        public ChangeStreamOperationType OperationType => _item.OperationType;
        public JsonNode DataAfter => _item.FullDocument;
        public JsonNode DataBefore => _item.FullDocumentBeforeChange;
        /// <summary>
        /// Only the seconds part of the BSON timestamp is added to the UTC Unix epoch, so the
        /// increment is dropped; for example, a Timestamp of 90 gives 1970-01-01 00:01:30.
        /// </summary>
        public DateTime? ClusterTime => DateTime.UnixEpoch.AddSeconds(_item.ClusterTime.Timestamp);
        public DateTime? WallTime => _item.WallTime;
    }
}
