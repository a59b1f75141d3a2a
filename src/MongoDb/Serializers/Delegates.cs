/*
 * Declares delegates that map one type to another, and that look up a type map in try-pattern
 * style.
 */
using System;
using MongoDB.Bson.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Serializers;

public delegate Type AbstractionTypeResolver( Type t);

public delegate bool TypeMapResolver(Type t, out IMongoDbTypeMap mongoDbTypeMap);
