/*
 * Maps nullable TimeOnly to and from BSON: null stays BSON null, and a time is written through the
 * registered DateTime serializer as that time on DateOnly.MinValue in UTC; reading ignores the
 * date part.
 */
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;

namespace Weltetor.Wildcat.Shared.MongoDb.Serializers;

internal class TimeOnlySerializerNullable : SerializerBase<TimeOnly?>
{
	public override TimeOnly? Deserialize(BsonDeserializationContext context, BsonDeserializationArgs args)
	{
		if (context.Reader.GetCurrentBsonType() == MongoDB.Bson.BsonType.Null)
		{
			context.Reader.ReadNull();
			return null;
		}
		return TimeOnly.FromDateTime(BsonSerializer.LookupSerializer<DateTime>().Deserialize(context));
	}

	public override void Serialize(BsonSerializationContext context, BsonSerializationArgs args, TimeOnly? value)
	{
		if (!value.HasValue)
		{
			context.Writer.WriteNull();
			return;
		}
		// For example, 14:30 is written as 14:30 UTC on the year-one date.
		BsonSerializer.LookupSerializer<DateTime>().Serialize(context, new DateTime(DateOnly.MinValue, value.Value, DateTimeKind.Utc));
	}
}
