/*
 * Stores DateOnly as a BSON DateTime at midnight, using whichever DateTime serializer is
 * registered for both reading and writing.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;
using System;

namespace Weltetor.Wildcat.Shared.MongoDb.Serializers;

internal class DateOnlySerializer : SerializerBase<DateOnly>
{
    public override DateOnly Deserialize(BsonDeserializationContext context, BsonDeserializationArgs args)
    {
        // A BSON null is consumed and read as default(DateOnly), the minimum date.
        if (context.Reader.GetCurrentBsonType() == BsonType.Null)
        {
            context.Reader.ReadNull();
            return default;
        }
        else
        {
            var dateTime = (DateTime)BsonSerializer.LookupSerializer(typeof(DateTime)).Deserialize(context);

            // Any time of day in the stored value is discarded, keeping only the calendar day of
            // the deserialized DateTime.
            return DateOnly.FromDateTime(dateTime);
        }
    }

    public override void Serialize(BsonSerializationContext context, BsonSerializationArgs args, DateOnly value)
    {
        // Midnight is marked Utc, so no local-time conversion shifts the stored value.
        BsonSerializer.LookupSerializer(typeof(DateTime)).Serialize(context, value.ToDateTime(TimeOnly.MinValue, DateTimeKind.Utc));
    }
}
