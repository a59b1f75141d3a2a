/*
 * Immutable record describing one deprecated endpoint: HTTP method, route, controller and action,
 * optional sunset date, message, and a public flag.
 */
namespace Weltetor.Wildcat.Shared.Extensions.Deprecation;

public record DeprecatedEndpointInfo(
    string HttpMethod,
    string Route,
    string ControllerName,
    string ActionName,
    DateTime? SunsetDate,
    string Message,
    bool IsPublicApi = false);
