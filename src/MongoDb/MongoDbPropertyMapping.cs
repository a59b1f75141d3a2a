/*
 * Pairs a JSON property name with an optional property, BSON serializer, constructor parameter and
 * default value.
 */
using System.Reflection;
using MongoDB.Bson.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb;

/// <summary>
/// Only JsonPropertyName is non-nullable.
/// </summary>
public record struct MongoDbPropertyMapping(string JsonPropertyName, PropertyInfo? Property, IBsonSerializer? Serializer, ParameterInfo? ConstructorParameter, object? DefaultValue);
