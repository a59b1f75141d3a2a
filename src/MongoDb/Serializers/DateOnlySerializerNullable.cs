/*
 * Maps nullable DateOnly to and from BSON: null stays BSON null, a date is written through the
 * registered DateTime serializer as midnight UTC on that day, and reading keeps only the date
 * part.
 */
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;

namespace Weltetor.Wildcat.Shared.MongoDb.Serializers;

internal class DateOnlySerializerNullable : SerializerBase<DateOnly?>
{
	public override DateOnly? Deserialize(BsonDeserializationContext context, BsonDeserializationArgs args)
	{
		if (context.Reader.GetCurrentBsonType() == MongoDB.Bson.BsonType.Null)
		{
			context.Reader.ReadNull();
			return null;
		}
		// A non-null value must be something the DateTime serializer can read; any time of day it
		// carries is dropped.
		return DateOnly.FromDateTime(BsonSerializer.LookupSerializer<DateTime>().Deserialize(context));
	}

	public override void Serialize(BsonSerializationContext context, BsonSerializationArgs args, DateOnly? value)
	{
		if (!value.HasValue)
		{
			context.Writer.WriteNull();
			return;
		}
		BsonSerializer.LookupSerializer<DateTime>().Serialize(context, value.Value.ToDateTime(TimeOnly.MinValue, DateTimeKind.Utc));
	}
}
