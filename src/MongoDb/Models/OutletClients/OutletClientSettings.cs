/*
 * Immutable key/value pair with its own id, embedded in OutletClient.Settings. Both key and value
 * are plain strings that the constructor stores without checking for null, empty or repeated keys.
 */
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.OutletClients;

public class OutletClientSettings : IDto
{
    #region ctor

    [System.Text.Json.Serialization.JsonConstructor]
    public OutletClientSettings(
        Guid id,
        string key,
        string value)
    {
        Id = id;
        Key = key;
        Value = value;
    }
    #endregion ctor

    #region Properties

    public Guid Id { get; }
    public string Key { get; }
    public string Value { get; }

    #endregion Properties
}
