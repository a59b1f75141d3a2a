/*
 * Immutable key/value pair with its own id, held in Outlet.Settings. It has the same shape as
 * OutletClientSettings but is a separate type, and keys are not checked for duplicates.
 */
using Weltetor.Wildcat.Shared.Dtos;
using System;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Outlets;
public class OutletSettings : IDto
{
    [System.Text.Json.Serialization.JsonConstructor]
    public OutletSettings(
        Guid id,
        string key,
        string value
        )
    {
        Id = id;
        Key = key;
        Value = value;
    }
    #region Properties
    public Guid Id { get; }
    public string Key { get; }
    public string Value { get; }
    #endregion Properties
}
