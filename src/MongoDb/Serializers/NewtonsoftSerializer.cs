/*
 * Converts Newtonsoft JSON tokens to and from BSON for the MongoDB driver. Serialize turns the
 * value into a JToken, and WriteJToken picks a writer by token type, recursing through WriteObject
 * and WriteArray. Deserialize calls ReadJToken, which switches on the reader's current BSON type
 * and recurses through ReadJObject and ReadJArray. For dictionary use, it reports a document
 * representation with string keys and JToken values, and it gives no member information. Its
 * validation schema is built once on first request, kept in a field for every later call, and can
 * be replaced.
 */
using System;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Options;
using MongoDB.Bson.Serialization.Serializers;
using Newtonsoft.Json.Linq;
using Weltetor.Wildcat.Shared.MongoDb.Extensions;

namespace Weltetor.Wildcat.Shared.MongoDb.Serializers;

/// <summary>
/// Deserialize casts the token it reads to T, so a BSON value of the wrong shape throws; for
/// example, with T as JObject, a stored string becomes a JValue and the cast fails with
/// InvalidCastException.
/// </summary>
internal class NewtonsoftSerializer<T> : SerializerBase<T>, IMongoDbTypeMap, IBsonDocumentSerializer, IBsonDictionarySerializer where T : JToken
{
    public Type Type => typeof(T);

    public DictionaryRepresentation DictionaryRepresentation => DictionaryRepresentation.Document;
    /// <summary>
    /// Key and value serializers are looked up in the global registry on each access.
    /// </summary>
    public IBsonSerializer KeySerializer => BsonSerializer.LookupSerializer<string>();
    public IBsonSerializer ValueSerializer => BsonSerializer.LookupSerializer<JToken>();
    
    public override void Serialize(BsonSerializationContext context, BsonSerializationArgs args, T value)
    {
        if (value == null)
        {
            context.Writer.WriteNull();
            return;
        }
        
        var jToken = JToken.FromObject(value);
        WriteJToken(context, jToken);
    }

    public override T Deserialize(BsonDeserializationContext context, BsonDeserializationArgs args) => (T)ReadJToken(context.Reader);

    /// <summary>
    /// Reports no member information for any name.
    /// </summary>
    public bool TryGetMemberSerializationInfo(string memberName, out BsonSerializationInfo serializationInfo)
    {
        serializationInfo = null;
        return false;
    }
    /// <summary>
    /// Whichever property type the first GetValidationSchema call passes fixes the cached
    /// description; later calls with other types get that same document.
    /// </summary>
    private BsonDocument _validationSchema;
    public BsonDocument GetValidationSchema(Type propertyType)
    {
        if (_validationSchema == null)
        {
            // The description is the type name (the property's type, or T when none is given),
            // BsonType Undefined and the Json value class, joined by '|'.
            _validationSchema = new BsonDocument(){{"description", $"{propertyType?.Name ?? Type.Name}|{BsonType.Undefined}|{ValueClassType.Json.ToString()}"}};
        }

        return _validationSchema;
    }

    public void UpdateValidationSchema(BsonDocument validationSchema, Type propertyType)
    {
        // Replaces the single cached schema for every property type; a null schema throws.
        _validationSchema = validationSchema ?? throw new ArgumentNullException(nameof(validationSchema));
    }

    /// <summary>
    /// Expects the current BSON type to be known already: the reader is positioned on a value, and
    /// inside arrays and documents the read loops have called ReadBsonType first.
    /// </summary>
    protected JToken ReadJToken(IBsonReader bsonReader)
    {
        switch (bsonReader.GetCurrentBsonType())
        {
            case BsonType.EndOfDocument:
                bsonReader.ReadEndDocument();
                return JValue.CreateUndefined();
            case BsonType.Double:
                return new JValue(bsonReader.ReadDouble());
            case BsonType.String:
                return new JValue(bsonReader.ReadString());
            case BsonType.Document:
                return this.ReadJObject(bsonReader);
            case BsonType.Array:
                return this.ReadJArray(bsonReader);
            case BsonType.Binary:
                var binary = bsonReader.ReadBinaryData();
                // Only the legacy UUID subtype becomes a Guid, built from the bytes in .NET byte
                // order; every other subtype stays a byte array.
                if (binary.SubType != BsonBinarySubType.UuidLegacy)
                {
                    return new JValue(binary.AsByteArray);
                }

                return new JValue(new Guid(binary.AsByteArray));
            case BsonType.Undefined:
                return JValue.CreateUndefined();
            case BsonType.ObjectId:
                // The ObjectId becomes its 12 raw bytes, so writing this token back goes through
                // the byte-array path as binary data.
                return new JValue(bsonReader.ReadObjectId().ToByteArray());
            case BsonType.Boolean:
                return new JValue(bsonReader.ReadBoolean());
            case BsonType.DateTime:
                // ReadDateTime gives milliseconds since the Unix epoch; for example, 0 becomes
                // 1970-01-01 at offset zero.
                return new JValue(DateTimeOffset.FromUnixTimeMilliseconds(bsonReader.ReadDateTime()));
            case BsonType.Null:
                bsonReader.ReadNull();
                return JValue.CreateNull();
            case BsonType.RegularExpression:
                return new JValue(bsonReader.ReadRegularExpression().ToString());
            case BsonType.JavaScript:
                return new JValue(bsonReader.ReadJavaScript());
            case BsonType.Symbol:
                return new JValue(bsonReader.ReadSymbol());
            case BsonType.JavaScriptWithScope:
                return new JValue(bsonReader.ReadJavaScriptWithScope());
            case BsonType.Int32:
                return new JValue(bsonReader.ReadInt32());
            case BsonType.Timestamp:
                // The raw 64-bit timestamp value is treated as a count of milliseconds.
                return new JValue(TimeSpan.FromMilliseconds(bsonReader.ReadTimestamp()));
            case BsonType.Int64:
                return new JValue(bsonReader.ReadInt64());
            case BsonType.Decimal128:
                return new JValue((decimal)bsonReader.ReadDecimal128());
            // MinKey and MaxKey are consumed and map to undefined, which WriteJToken later writes
            // as null.
            case BsonType.MinKey:
                bsonReader.ReadMinKey();
                return JValue.CreateUndefined();
            case BsonType.MaxKey:
                bsonReader.ReadMaxKey();
                return JValue.CreateUndefined();
            default:
                return JValue.CreateUndefined();
        }
    }

    private JArray ReadJArray(IBsonReader bsonReader)
    {
        bsonReader.ReadStartArray();
        var array = new JArray();
        // ReadBsonType moves to each element's type, so ReadJToken's GetCurrentBsonType sees it;
        // the end marker stops the loop.
        while (bsonReader.ReadBsonType() != BsonType.EndOfDocument)
            array.Add(ReadJToken(bsonReader));

        bsonReader.ReadEndArray();
        return array;
    }
    
    private JObject ReadJObject(IBsonReader bsonReader)
    {
        bsonReader.ReadStartDocument();
        var jObject = new JObject();
        while (bsonReader.ReadBsonType() != BsonType.EndOfDocument)
            jObject.Add(bsonReader.ReadName(), ReadJToken(bsonReader));

        bsonReader.ReadEndDocument();

        return jObject;
    }
    
    private void WriteJToken(BsonSerializationContext context, JToken jToken)
    {
        IBsonWriter writer = context.Writer;
        // Null, undefined and empty tokens all become BSON null.
        if (jToken == null || jToken.Type == JTokenType.Null || jToken.Type == JTokenType.Undefined || jToken.Type == JTokenType.None)
        {
            writer.WriteNull();
            return;
        }

        if (jToken.Type == JTokenType.Object)
        {
            WriteObject(context, jToken as JObject);
            return;
        }
        
        if (jToken.Type == JTokenType.Array)
        {
            WriteArray(context, jToken as JArray);
            return;
        }
        
        if (jToken.Type == JTokenType.Bytes)
        {
            BsonSerializer.LookupSerializer(typeof(byte[])).Serialize(context, (byte[])jToken);
            return;
        }
        
        if (jToken.Type == JTokenType.Integer)
        {
            // Integer tokens are converted to long before writing.
            BsonSerializer.LookupSerializer(typeof(long)).Serialize(context, (long)jToken);
            return;
        }
        
        if (jToken.Type == JTokenType.Float)
        {
            // Floats go through decimal; values outside decimal's range are written as doubles.
            decimal decimalValue;
            try
            {
                decimalValue = (decimal)jToken;
            }
            catch (OverflowException)
            {
                // For example, 1e30 exceeds decimal's maximum of about 7.9e28, so it goes out as a
                // double, while 1.5 stays a decimal.
                BsonSerializer.LookupSerializer(typeof(double)).Serialize(context, (double)jToken);
                return;
            }

            BsonSerializer.LookupSerializer(typeof(decimal)).Serialize(context, decimalValue);
            return;
        }
        
        if (jToken.Type == JTokenType.Boolean)
        {
            BsonSerializer.LookupSerializer(typeof(bool)).Serialize(context, (bool)jToken);
            return;
        }
        
        if (jToken.Type == JTokenType.Date)
        {
            // Date tokens, including ones holding a DateTimeOffset, are converted to DateTime
            // before writing.
            BsonSerializer.LookupSerializer(typeof(DateTime)).Serialize(context, (DateTime)jToken);
            return;
        }
        
        if (jToken.Type == JTokenType.TimeSpan)
        {
            BsonSerializer.LookupSerializer( typeof(TimeSpan)).Serialize(context, (TimeSpan)jToken);
            return;
        }
        
        if (jToken.Type == JTokenType.Guid)
        {
            BsonSerializer.LookupSerializer( typeof(Guid)).Serialize(context, (Guid)jToken);
            return;
        }
        
        if (jToken.Type == JTokenType.Uri)
        {
            BsonSerializer.LookupSerializer(typeof(Uri)).Serialize(context, (Uri)jToken);
            return;
        }
        
        // Every remaining token type, such as strings, is written as the token's ToString text.
        BsonSerializer.LookupSerializer(typeof(string)).Serialize(context, jToken.ToString());
    }
    
    private void WriteObject(BsonSerializationContext context, JObject jObject)
    {
        IBsonWriter writer = context.Writer;
        if (jObject == null)
        {
            writer.WriteNull();
            return;
        }

        writer.WriteStartDocument();
        // Properties are written in the JObject's own order, each value recursing through
        // WriteJToken.
        foreach (var kvp in jObject)
        {
            writer.WriteName(kvp.Key);
            WriteJToken(context, kvp.Value);
        }
       
        writer.WriteEndDocument();
    }
    
    private void WriteArray(BsonSerializationContext context, JArray jArray)
    {
        IBsonWriter writer = context.Writer;
        if (jArray == null)
        {
            writer.WriteNull();
            return;
        }

        writer.WriteStartArray();
        // Elements are written in index order; nested arrays and objects recurse.
        for (var index = 0; index < jArray.Count; index++)
        {
            var token = jArray[index];
            WriteJToken(context, token);
        }

        writer.WriteEndArray();
    }

}
