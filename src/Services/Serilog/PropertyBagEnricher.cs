using Serilog.Core;
using Serilog.Events;

namespace Weltetor.Wildcat.Shared.Services.Serilog;

/// <summary>
/// Adds each name and value of a property bag to the log events it enriches.
/// </summary>
public class PropertyBagEnricher : ILogEventEnricher
{
    private readonly Dictionary<string, object> _properties;

    public PropertyBagEnricher(Dictionary<string, object> properties)
    {
        _properties = properties;
    }

    public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
    {
        foreach (var property in _properties)
        {
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty(property.Key, property.Value));
        }
    }
}
