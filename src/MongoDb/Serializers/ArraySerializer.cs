/*
 * Serializes T[] by reusing an IEnumerableSerializer<T> built from the given item serializer.
 * Arrays are written as they are, and a deserialized list is copied into a new array.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;

namespace Weltetor.Wildcat.Shared.MongoDb.Serializers;

internal class ArraySerializer<T> : SerializerBase<T[]>, IBsonArraySerializer
{
    private readonly IEnumerableSerializer<T> _listSerializer;

    public ArraySerializer(IBsonSerializer itemSerializer)
    {
        _listSerializer = new IEnumerableSerializer<T>(itemSerializer);
    }

    public override T[] Deserialize(BsonDeserializationContext context, BsonDeserializationArgs args)
    {
        // Any result that is not an IList<T>, including null, yields a null array.
        if (_listSerializer.Deserialize(context, args) is not IList<T> list)
            return null;

        // An empty list returns the shared empty array instead of allocating one.
        if (list.Count == 0)
            return Array.Empty<T>();

        T[] result = new T[list.Count];

        for (int i = 0; i < list.Count; i++)
            result[i] = list[i];

        return result;
    }

    public override void Serialize(BsonSerializationContext context, BsonSerializationArgs args, T[] value)
    {
        _listSerializer.Serialize(context, args, value);
    }

    /// <summary>
    /// Reports the item serializer, so queries on array elements can be translated.
    /// </summary>
    public bool TryGetItemSerializationInfo(out BsonSerializationInfo serializationInfo)
    {
        return _listSerializer.TryGetItemSerializationInfo(out serializationInfo);
    }
}
