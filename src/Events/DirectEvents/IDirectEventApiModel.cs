using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Weltetor.Wildcat.Shared.Events.DirectEvents;

/// <summary>
///     Represents an event meant to be serialized and sent to the client.
/// </summary>
public interface IDirectEventApiModel
{
    /// <summary>
    ///     Gets the version of the API contract for the event.
    /// </summary>
    /// <returns>
    ///     A <see cref="Version" /> object representing the major and minor version of the API contract.
    /// </returns>
    Version GetApiVersion();

    /// <summary>
    ///     Serializes this object to a JSON object.
    /// </summary>
    /// <param name="settings">The JSON serializer settings.</param>
    /// <returns>
    ///     A JSON object (<see cref="JObject" />) representing the serialized object.
    /// </returns>
    JObject Serialize(JsonSerializerSettings settings)
    {
        // The settings supplied by the caller decide naming and null handling for the payload sent
        // to the client.
        return JObject.FromObject(this, JsonSerializer.Create(settings));
    }

    /// <summary>
    ///     Serializes this object to a JSON object.
    /// </summary>
    /// <returns>
    ///     A JSON object (<see cref="JObject" />) representing the serialized object.
    /// </returns>
    [Obsolete]
    JObject Serialize()
    {
        // Fixed settings: camelCase names that also apply to dictionary keys and explicit names,
        // nulls included, and dates converted to UTC.
        return JObject.FromObject(this, new JsonSerializer
        {
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy(true, false, true),
            },
            NullValueHandling = NullValueHandling.Include,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
        });
    }
}
