using MongoDB.Bson;
using System.Dynamic;
using System.Runtime.CompilerServices;

namespace Weltetor.Wildcat.Shared.MongoDb;

/// <summary>
///     Provide a dynamic interface for a BsonValue.
/// </summary>
public class MongoDbDynamicBson : DynamicObject
{
    private readonly BsonValue _value;

    /// <summary>
    ///     Initializes a new instance of the <see cref="MongoDbDynamicBson"/> class.
    /// </summary>
    /// <param name="value"></param>
    internal MongoDbDynamicBson(BsonValue value)
    {
        _value = value;
    }

    /// <summary>
    ///     Gets the document elements names.
    /// </summary>
    /// <returns>All BsonDocument elements names.</returns>
    public override IEnumerable<string> GetDynamicMemberNames()
    {
        // Only documents have member names; arrays and scalars report none.
        if (_value.IsBsonDocument)
        {
            foreach (BsonElement element in _value.AsBsonDocument)
            {
                yield return element.Name;
            }
        }
    }

    /// <summary>
    ///     Try get a item in the BsonArray.
    /// </summary>
    /// <param name="binder">The type member information.</param>
    /// <param name="indexes">The indexes array.</param>
    /// <param name="result">The value found.</param>
    /// <returns>A value indicating whether element was found.</returns>
    public override bool TryGetIndex(GetIndexBinder binder, object[] indexes, out object? result)
    {
        // Only the first index is used and it must be an int, otherwise the cast throws.
        int index = (int)indexes[0];
        // Negative or out-of-range indexes and non-array values return false rather than throwing.
        if (index >= 0 && _value.IsBsonArray && index < _value.AsBsonArray.Count)
        {
            // The array element is returned as a raw BsonValue, not passed through ToValue like
            // members are.
            result = _value.AsBsonArray[index];

            return true;
        }

        result = null;
        return false;
    }

    /// <summary>
    ///     Try get a element in the BsonDocument.
    /// </summary>
    /// <param name="binder">The type member information.</param>
    /// <param name="value">The value found.</param>
    /// <returns>A value indicating whether element was found.</returns>
    public override bool TryGetMember(GetMemberBinder binder, out object result)
    {
        // Only a BsonDocument has members; any other value, or a missing name, reports not found.
        if (_value is BsonDocument document && document.TryGetElement(binder.Name, out BsonElement found))
        {
            BsonValue value = found.Value;
            result = ToValue(value);

            return true;
        }

        result = null;
        return false;
    }

    /// <summary>
    ///     Converts a bson value to implicity .NET type.
    /// </summary>
    /// <param name="value">The bson value.</param>
    /// <returns>A .NET value object.</returns>
    private object ToValue(BsonValue value)
    {
        // Arrays and documents are wrapped again so nested access stays dynamic; scalars become
        // plain .NET values.
        return value switch
        {
            { IsBsonArray: true } or { IsBsonDocument: true } => new MongoDbDynamicBson(value),
            { IsBoolean: true } => value.AsBoolean,
            { IsBsonBinaryData: true } => value.AsBsonBinaryData.Bytes,
            { IsBsonDateTime: true } => value.AsBsonDateTime.ToNullableUniversalTime(),
            { IsBsonNull: true } => null,
            { IsBsonTimestamp: true } => (DateTime?)DateTimeOffset.FromUnixTimeSeconds(value.AsBsonTimestamp.Timestamp).UtcDateTime,
            { IsDecimal128: true } => (decimal)value.AsDecimal128,
            { IsDouble: true } => value.AsDouble,
            { IsGuid: true } => value.AsNullableGuid,
            { IsInt32: true } => value.AsInt32,
            { IsInt64: true } => value.AsInt64,
            { IsObjectId: true } => value.AsNullableObjectId,
            _ => value.AsString,
        };
    }
}
