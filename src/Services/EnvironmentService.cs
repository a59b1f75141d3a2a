using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Services;

/// <summary>
/// Reads the names from the host environment; "ServiceName" and "ServiceGroupName" in the configuration
/// override the application name and set the group.
/// </summary>
public class EnvironmentService : IEnvironmentService
{
    private readonly IHostEnvironment _hostEnvironment;

    public EnvironmentService(IHostEnvironment hostEnvironment, IConfiguration configuration)
    {
        _hostEnvironment = hostEnvironment;
        ServiceName = configuration["ServiceName"] ?? hostEnvironment.ApplicationName;
        ServiceGroupName = configuration["ServiceGroupName"];
    }

    public string ApplicationName => _hostEnvironment.ApplicationName;
    public string EnvironmentName => _hostEnvironment.EnvironmentName;
    public string? ServiceGroupName { get; }
    public string ServiceName { get; }
    public JsonSerializerSettings DefaultJsonSerializerSettings { get; } = new();

    public bool IsDevelopment() => _hostEnvironment.IsDevelopment();
}
