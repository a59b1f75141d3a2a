/*
 * Serializer for untyped enumerables that passes both directions through to SerializerBase and
 * exposes no item serializer.
 */
using System.Collections;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;

namespace Weltetor.Wildcat.Shared.MongoDb.Serializers;

public class MongoDbCollectionMap : SerializerBase<IEnumerable>, IBsonArraySerializer
{
    public override IEnumerable Deserialize(BsonDeserializationContext context,
        BsonDeserializationArgs args)
    {
        // Passes through to the base implementation without extra handling.
        return base.Deserialize(context, args);
    }

    public override void Serialize(BsonSerializationContext context, BsonSerializationArgs args, IEnumerable? value)
    {
        base.Serialize(context, args, value);
    }

    /// <summary>
    /// Always reports that no item serialization info is available, leaving the out value null.
    /// </summary>
    public bool TryGetItemSerializationInfo(out BsonSerializationInfo serializationInfo)
    {
        serializationInfo = null!;
        return false;
    }
}
