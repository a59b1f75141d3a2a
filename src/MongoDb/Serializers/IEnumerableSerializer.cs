/*
 * A thin wrapper that hands every read, write and item lookup to one driver collection serializer
 * built around the item serializer. Values of any IEnumerable type are written as arrays and read
 * back as List instances.
 */
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;

namespace Weltetor.Wildcat.Shared.MongoDb.Serializers;

/// <summary>
/// Writes any IEnumerable&lt;T&gt; as a BSON array and reads it back as a List&lt;T&gt;.
/// </summary>
internal class IEnumerableSerializer<T> : SerializerBase<IEnumerable<T>>, IBsonArraySerializer
{
    private readonly IEnumerableDeserializingAsCollectionSerializer<IEnumerable<T>, T, List<T>> _serializer;

    public IEnumerableSerializer(IBsonSerializer itemSerializer)
    {
        // The item serializer must be typed for T, or the cast throws InvalidCastException at
        // construction.
        _serializer = new IEnumerableDeserializingAsCollectionSerializer<IEnumerable<T>, T, List<T>>((IBsonSerializer<T>)itemSerializer);
    }

    public override IEnumerable<T> Deserialize(BsonDeserializationContext context, BsonDeserializationArgs args) => _serializer.Deserialize(context, args);

    public override void Serialize(BsonSerializationContext context, BsonSerializationArgs args, IEnumerable<T> value) => _serializer.Serialize(context, args, value);

    public bool TryGetItemSerializationInfo(out BsonSerializationInfo serializationInfo) => _serializer.TryGetItemSerializationInfo(out serializationInfo);
}
