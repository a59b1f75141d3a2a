/*
 * Describes a BSON serializer that also reports the type it handles and can build or replace a
 * validation schema for a property type.
 */
using System;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb;

public interface IMongoDbTypeMap : IBsonSerializer
{
    Type Type { get; }
    
    BsonDocument GetValidationSchema(Type propertyType);
    void UpdateValidationSchema(BsonDocument validationSchema, Type propertyType);
}
