/*
 * Reads a decimal from a string or any of four BSON numeric types and always writes Decimal128.
 * Any other BSON type, or an unparsable string, reads as zero.
 */
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;
using System;
using System.Globalization;

namespace Weltetor.Wildcat.Shared.MongoDb.Serializers;

internal class DecimalSerializer : SerializerBase<decimal>
{
    public override decimal Deserialize(BsonDeserializationContext context, BsonDeserializationArgs args)
    {
        var currentBsonType = context.Reader.GetCurrentBsonType();
        
        // Invariant culture with NumberStyles.Number accepts a sign, thousands separators and a
        // decimal point, so "-1,234.5" reads as -1234.5. Any other text gives zero.
        if (currentBsonType == BsonType.String)
            return decimal.TryParse(context.Reader.ReadString(), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal stringValue) ? stringValue : decimal.Zero;
        if (currentBsonType == BsonType.Decimal128)
            return Decimal128.ToDecimal(context.Reader.ReadDecimal128());
        // The cast throws OverflowException for NaN, infinities or doubles outside decimal's
        // range.
        if (currentBsonType == BsonType.Double)
            return (decimal)context.Reader.ReadDouble();
        if (currentBsonType == BsonType.Int32)
            return (decimal)context.Reader.ReadInt32();
        if (currentBsonType == BsonType.Int64)
            return (decimal)context.Reader.ReadInt64();

        // Null, booleans and other types are skipped so the reader moves past the value.
        context.Reader.SkipValue();

        return decimal.Zero;
    }

    public override void Serialize(BsonSerializationContext context, BsonSerializationArgs args, decimal value)
    {
        context.Writer.WriteDecimal128(value);
    }
}
