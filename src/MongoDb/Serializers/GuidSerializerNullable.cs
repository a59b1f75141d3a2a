/*
 * Stores nullable Guids as their string form and reads them back only from BSON strings; empty or
 * unparseable text and every non-string BSON value, including null, come back as null.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;

namespace Weltetor.Wildcat.Shared.MongoDb.Serializers;

internal class GuidSerializerNullable : SerializerBase<Guid?>
{
	public override Guid? Deserialize(BsonDeserializationContext context, BsonDeserializationArgs args)
	{
		if (context.Reader.GetCurrentBsonType() == BsonType.String)
		{
			string? text = context.Reader.ReadString();
			Guid result;
			if (!string.IsNullOrEmpty(text) && Guid.TryParse(text, out result))
			{
				return result;
			}
		}
		else
		{
			context.Reader.SkipValue();
		}
		return null;
	}

	public override void Serialize(BsonSerializationContext context, BsonSerializationArgs args, Guid? value)
	{
		if (!value.HasValue)
		{
			context.Writer.WriteNull();
			return;
		}
		// ToString gives the default hyphenated form, which Guid.TryParse accepts on read.
		context.Writer.WriteString(value.Value.ToString());
	}
}
