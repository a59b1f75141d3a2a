using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Services;

/// <summary>
/// Names of the running service and its environment, and the JSON settings its responses use.
/// ServiceGroupName is null for a service that belongs to no group.
/// </summary>
public interface IEnvironmentService
{
    string ApplicationName { get; }
    string EnvironmentName { get; }
    string? ServiceGroupName { get; }
    string ServiceName { get; }
    JsonSerializerSettings DefaultJsonSerializerSettings { get; }
    bool IsDevelopment();
}
