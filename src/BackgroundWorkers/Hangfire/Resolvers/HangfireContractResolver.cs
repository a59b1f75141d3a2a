using System.Reflection;
using Weltetor.Wildcat.Shared.BackgroundWorkers.Attributes;
using Weltetor.Wildcat.Shared.ValueObjects.Printing;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Weltetor.Wildcat.Shared.BackgroundWorkers.Hangfire.Resolvers;

/// <summary>
/// JSON contract resolver for job data. It skips members marked with
/// BackgroundWorkerJsonIgnoreAttribute and bypasses OutputBaseConverter.
/// </summary>
public class HangfireContractResolver : DefaultContractResolver
{
    protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
    {
        var property = base.CreateProperty(member, memberSerialization);

        // The ignore attribute has no effect on string-typed members, which are always serialized.
        if (property.PropertyType != typeof(string) && property.Readable &&
            member.GetCustomAttributes(typeof(BackgroundWorkerJsonIgnoreAttribute)).Any())
            property.ShouldSerialize = _ => false;

        return property;
    }

    protected override JsonConverter ResolveContractConverter(Type objectType)
    {
        var converter = base.ResolveContractConverter(objectType);
        if (converter is not null && converter.GetType() == typeof(OutputBaseConverter))
            // ReSharper disable once RedundantAssignment
            // OutputBaseConverter is not applied to contracts resolved here; default handling is used instead.
            converter = null;

        return converter;
    }
}
