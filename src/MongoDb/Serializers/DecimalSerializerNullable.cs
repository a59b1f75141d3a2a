/*
 * Reads nullable decimals from BSON strings, Decimal128, doubles and 32- or 64-bit integers, and
 * always writes them as Decimal128 or BSON null. Any other BSON type, BSON null included, is
 * skipped and returned as null.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;
using System.Globalization;

namespace Weltetor.Wildcat.Shared.MongoDb.Serializers;

internal class DecimalSerializerNullable : SerializerBase<decimal?>
{
	public override decimal? Deserialize(BsonDeserializationContext context, BsonDeserializationArgs args)
	{
		BsonType bsonType = context.Reader.GetCurrentBsonType();
		if (bsonType == BsonType.String)
		{
			string? text = context.Reader.ReadString();
			decimal value;
			// Parses with the invariant culture; unparseable text yields null instead of throwing.
			if (decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out value))
			{
				return value;
			}
			return null;
		}
		else if (bsonType == BsonType.Decimal128)
		{
			return (decimal)context.Reader.ReadDecimal128();
		}
		if (bsonType == BsonType.Double)
		{
			// The explicit double-to-decimal conversion rounds to decimal precision and throws
			// OverflowException for NaN, infinity or values beyond decimal's range.
			return (decimal)context.Reader.ReadDouble();
		}
		if (bsonType == BsonType.Int32)
		{
			return context.Reader.ReadInt32();
		}
		if (bsonType == BsonType.Int64)
		{
			return context.Reader.ReadInt64();
		}
		// SkipValue consumes the unhandled value so the reader moves on to the next element.
		context.Reader.SkipValue();
		return null;
	}

	public override void Serialize(BsonSerializationContext context, BsonSerializationArgs args, decimal? value)
	{
		if (!value.HasValue)
		{
			context.Writer.WriteNull();
			return;
		}
		context.Writer.WriteDecimal128(value.Value);
	}
}
