/*
 * Stores a value of T as a BSON string, using conversion delegates and an optional regex pattern
 * given at construction. Deserialize passes strings and nulls to the deserializer delegate and
 * leaves every other BSON type to the base class. Serialize writes the serializer delegate's
 * result in every case. Validation schemas are cached in two slots, one for non-nullable and one
 * for nullable property types; each is built on first request and can be replaced.
 */
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.MongoDb.Extensions;

namespace Weltetor.Wildcat.Shared.MongoDb.Serializers;

internal class StringSerializer<T> : SerializerBase<T>, IMongoDbTypeMap
{
    private readonly Func<T, string> _serializer;
    private readonly Func<string, T> _deserializer;
    private readonly string _pattern;
    /// <summary>
    /// Slot 0 holds the schema for non-nullable types and slot 1 for nullable ones.
    /// </summary>
    private readonly BsonDocument[] _validationSchema = new BsonDocument[2];

    public StringSerializer(Func<T, string> serializer, Func<string, T> deserialiser, string pattern)
    {
        _serializer = serializer;
        _deserializer = deserialiser;
        _pattern = pattern;
    }

    public Type Type => typeof(T);

    public override T Deserialize(BsonDeserializationContext context, BsonDeserializationArgs args)
    {
        var valueType = context.Reader.GetCurrentBsonType();
        if (valueType == BsonType.String)
        {
            var str = context.Reader.ReadString();
            return _deserializer.Invoke(str);
        }

        if (valueType == BsonType.Null)
        {
            context.Reader.ReadNull();

            // A stored null reaches the deserializer as a null string, so that delegate decides
            // what null maps to.
            return _deserializer.Invoke(null);
        }

        return base.Deserialize(context, args);
    }

    /// <summary>
    /// No null branch: a null value is passed to the serializer delegate.
    /// </summary>
    public override void Serialize(BsonSerializationContext context, BsonSerializationArgs args, T value) =>
        context.Writer.WriteString(_serializer.Invoke(value));

    public BsonDocument GetValidationSchema(Type propertyType)
    {
        var type = 0;
        // A null propertyType here always picks slot 0, even when T itself is nullable.
        if (propertyType != null && propertyType!.IsNullable())
        {
            type = 1;
        }
        
        if (_validationSchema[type] == null)
        {
            var t = propertyType ?? Type;
            
            _validationSchema[type] = new BsonDocument();

            var bsonTypes = new BsonArray()
            {
                new BsonString("string")
            };
            
            var name = t.Name;
            if (t.IsNullable())
            {
                // Nullable types also accept BSON null.
                bsonTypes.Add(new BsonString("null"));

                // For example, int? is described as "Nullable<Int32>", while a non-generic type
                // keeps its plain name.
                name = t.IsGenericType ? "Nullable<" + t.GenericTypeArguments[0].Name + ">" : t.Name;
            }
            
            _validationSchema[type].Add("bsonType",  bsonTypes);
            _validationSchema[type].Add("description", $"{name}|{BsonType.String}|{ValueClassType.Simple.ToString()}");

            // A pattern is added only when one was supplied.
            if (!string.IsNullOrEmpty(_pattern))
            {
                _validationSchema[type].Add("pattern",  _pattern);
            }
        }

        return _validationSchema[type];
    }

    public void UpdateValidationSchema(BsonDocument validationSchema, Type propertyType)
    {
        // Unlike GetValidationSchema, a null propertyType falls back to T when choosing the slot.
        var type = (propertyType ?? Type).IsNullable() ? 1 : 0;
        _validationSchema[type] = validationSchema ?? throw new ArgumentNullException(nameof(validationSchema));
    }
}
