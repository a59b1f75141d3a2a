/*
 * Builds a report of routed endpoints that carry DeprecatedAttribute and renders it as a
 * standalone HTML page. Scan reads the endpoint data source and turns each deprecated endpoint
 * into one entry per HTTP method. It drops exact duplicates and sorts the entries by sunset date,
 * route and method. RenderHtml turns that list into table rows inside a fixed page template. The
 * two methods share no state, so Scan's result is passed to RenderHtml, and rows appear in
 * whatever order the list arrives.
 */
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Routing;
using Weltetor.Wildcat.Shared.Attributes;
using System.Text;
using System.Net;
using System.Text.RegularExpressions;

namespace Weltetor.Wildcat.Shared.Extensions
{
    public static class DeprecatedEndpointsPage
    {
        /// <summary>
        /// One table row, for a single HTTP method on a single route, with the sunset date and
        /// message copied from the attribute.
        /// </summary>
        public record DeprecatedEndpointInfo(
            string HttpMethod,
            string Route,
            string ActionName,
            DateTime? SunsetDate,
            string? Message
        );

        public static List<DeprecatedEndpointInfo> Scan(EndpointDataSource endpointDataSource)
        {
            // Grouping on every field keeps only the first of entries that match completely, such
            // as two endpoint registrations of the same action and route. Sorting treats a null
            // sunset as DateTime.MaxValue, so dated entries come first, earliest first, and
            // undated ones come last.
            var deprecatedEndpoints = endpointDataSource.Endpoints
                .OfType<RouteEndpoint>()
                .SelectMany(endpoint =>
                {
                    var deprecated = endpoint.Metadata.GetMetadata<DeprecatedAttribute>();
                    // Endpoints without the attribute yield nothing, so they never appear in the
                    // report.
                    if (deprecated is null)
                    {
                        return Enumerable.Empty<DeprecatedEndpointInfo>();
                    }

                    var action = endpoint.Metadata.GetMetadata<ControllerActionDescriptor>();
                    var httpMethodMetadata = endpoint.Metadata.GetMetadata<HttpMethodMetadata>();
                    // An endpoint without method metadata still gets one row, labelled UNKNOWN.
                    var methods = httpMethodMetadata?.HttpMethods ?? new[] { "UNKNOWN" };

                    // Leading slashes are normalized, so "api/items" and "//api/items" both become
                    // "/api/items", and a null pattern gives "/".
                    var route = "/" + (endpoint.RoutePattern.RawText ?? string.Empty).TrimStart('/');
                    route = CleanRoute(route);

                    // Each method gets its own entry, so an endpoint that accepts GET and HEAD
                    // produces two rows.
                    return methods.Select(method => new DeprecatedEndpointInfo(
                        HttpMethod: method,
                        Route: route,
                        ActionName: action?.ActionName ?? endpoint.DisplayName ?? string.Empty,
                        SunsetDate: deprecated.DeprecationSunset,
                        Message: deprecated.Message
                    ));
                })
                .GroupBy(endpoint => new { endpoint.HttpMethod, endpoint.Route, endpoint.ActionName, endpoint.SunsetDate, endpoint.Message })
                .Select(group => group.First())
                .OrderBy(endpoint => endpoint.SunsetDate ?? DateTime.MaxValue)
                .ThenBy(endpoint => endpoint.Route)
                .ThenBy(endpoint => endpoint.HttpMethod)
                .ToList();

            return deprecatedEndpoints;
        }

        public static string RenderHtml(List<DeprecatedEndpointInfo> endpoints)
        {
            var sb = new StringBuilder();
            // This is the current UTC time, including time of day, so it is compared against the
            // full sunset DateTime value.
            var today = DateTime.UtcNow;

            foreach (var endpoint in endpoints)
            {
                // An entry counts as expired only once now is strictly later than its sunset, and
                // an entry with no sunset date never expires.
                var isExpired = endpoint.SunsetDate.HasValue && today > endpoint.SunsetDate.Value;
                var statusBadge = isExpired
                    ? "<span class=\"badge badge-expired\">Expired</span>"
                    : "<span class=\"badge badge-active\">Active</span>";
                var rowClass = isExpired ? " class=\"expired\"" : string.Empty;
                var dateStr = endpoint.SunsetDate?.ToString("yyyy-MM-dd") ?? "No date";
                // The class name is built from the raw method in lowercase, and the stylesheet
                // only colours get, post, put and delete.
                var methodClass = $"method-{endpoint.HttpMethod.ToLowerInvariant()}";
                // Every text value is HTML-encoded before it is inserted into a cell, so
                // characters such as <, & or quotes in a route or message show as text instead of
                // markup.
                var httpMethod = WebUtility.HtmlEncode(endpoint.HttpMethod);
                var route = WebUtility.HtmlEncode(endpoint.Route);
                var action = WebUtility.HtmlEncode(endpoint.ActionName);
                var message = WebUtility.HtmlEncode(endpoint.Message ?? string.Empty);

                sb.AppendLine($"            <tr{rowClass}>");
                sb.AppendLine($"                <td>{statusBadge}</td>");
                sb.AppendLine($"                <td>{dateStr}</td>");
                sb.AppendLine($"                <td class=\"{methodClass}\">{httpMethod}</td>");
                sb.AppendLine($"                <td>{route}</td>");
                sb.AppendLine($"                <td>{action}</td>");
                sb.AppendLine($"                <td>{message}</td>");
                sb.AppendLine("            </tr>");
            }

            // Inside this interpolated verbatim string, CSS braces are doubled to print as literal
            // braces and quotes are doubled to print as single quotes. {sb} inserts the rows built
            // above into the tbody.
            return $@"<!DOCTYPE html>
                <html lang=""en"">
                <head>
                    <meta charset=""utf-8"">
                    <title>Deprecated Endpoints</title>
                    <style>
                        html {{ color-scheme: light dark; }}
                        body {{ max-width: 90em; margin: 0 auto; padding: 1em 2em; font-family: Tahoma, Verdana, Arial, sans-serif; }}
                        h1 {{ text-align: center; }}
                        table {{ width: 100%; border-collapse: collapse; margin-top: 1em; }}
                        th, td {{ border: 1px solid #555; padding: 0.4em 0.6em; text-align: left; font-size: 0.85em; }}
                        tr.expired td {{ opacity: 0.5; }}
                        .badge {{ display: inline-block; padding: 0.15em 0.5em; border-radius: 4px; font-size: 0.8em; font-weight: bold; }}
                        .badge-expired {{ background: #dc3545; color: #fff; }}
                        .badge-active {{ background: #ffc107; color: #000; }}
                        .method-get {{ color: #61affe; font-weight: bold; }}
                        .method-post {{ color: #49cc90; font-weight: bold; }}
                        .method-put {{ color: #fca130; font-weight: bold; }}
                        .method-delete {{ color: #f93e3e; font-weight: bold; }}
                    </style>
                </head>
                <body>
                    <h1>Deprecated Endpoints</h1>
                    <p>Endpoints ordered by sunset date.</p>
                    <table>
                        <thead>
                            <tr>
                                <th>Status</th>
                                <th>Sunset Date</th>
                                <th>Method</th>
                                <th>Route</th>
                                <th>Action</th>
                                <th>Message</th>
                            </tr>
                        </thead>
                        <tbody>
                {sb}
                        </tbody>
                    </table>
                </body>
                </html>";
        }

        private static string CleanRoute(string route)
        {
            // Removes route constraints but keeps parameter names. For example, "{id:int:min(1)}"
            // becomes "{id}". A parameter with no colon, such as "{page=1}", is left unchanged.
            return Regex.Replace(route, @"\{([^}:]+):[^}]+\}", "{$1}");
        }
    }
}
