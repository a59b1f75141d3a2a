/*
 * Adds a GET route at /deprecated that builds an HTML page listing deprecated endpoints. On each
 * request it asks DeprecatedEndpointsPage to scan the app's endpoint data source, then passes the
 * results and the host's application name to its renderer.
 */
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Extensions.Deprecation;

using Microsoft.AspNetCore.Builder;

using Microsoft.AspNetCore.Http;

using Microsoft.AspNetCore.Routing;

using Microsoft.Extensions.Hosting;



namespace Weltetor.Wildcat.Shared.Extensions.Deprecation;



public static class DeprecatedEndpointsEndpointRouteBuilderExtensions
{
    public static IEndpointConventionBuilder MapDeprecatedEndpointsPage(
        this IEndpointRouteBuilder endpoints,
        DeprecatedEndpointsPageOptions options = null)
    {
        // The returned convention builder lets callers chain more configuration, such as
        // authorization, onto this route.
        return endpoints.MapGet("/deprecated", async (
            HttpContext context,
            Microsoft.AspNetCore.Routing.EndpointDataSource endpointDataSource,
            IHostEnvironment environment) =>
        {
            // The content type must be set before the body is written, because the headers go out
            // when the response starts.
            context.Response.ContentType = "text/html; charset=utf-8";
            // The scan runs on every request, and options may be null, as the parameter default
            // allows.
            var deprecatedEndpoints = DeprecatedEndpointsPage.Scan(endpointDataSource, options);
            await context.Response.WriteAsync(
                DeprecatedEndpointsPage.RenderHtml(deprecatedEndpoints, environment.ApplicationName));
        });
    }
}
