/*
 * Supplies the route endpoint of a request and a set of extra named string values for log
 * enrichment.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Middlewares.Interfaces;

public interface ISerilogEnrichment
{
    RouteEndpoint GetRouteEndpoint(HttpContext context);
    Task<Dictionary<string, string>> GetPushPropertiesAsync(CancellationToken cancellationToken);
}
