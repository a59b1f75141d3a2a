/*
 * Defines three string constants, each valued as its own name, so code sharing a key uses one
 * definition.
 */
namespace Weltetor.Wildcat.Shared.Middlewares.Constants;

public class HttpContextItems
{
    public const string SkipRequestMonitoring = "SkipRequestMonitoring";
    public const string SkipRequestForSuccessMonitoring = "SkipRequestForSuccessMonitoring";
    public const string RequestLogged = "RequestLogged";
}
