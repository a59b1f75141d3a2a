/*
 * Builds a standalone HTML report of the routes whose endpoint metadata carries a
 * DeprecatedAttribute. Scan walks an EndpointDataSource and expands each deprecated route into one
 * entry per HTTP method and per declared API version. It also adds a public or private route
 * prefix and returns the entries sorted by sunset date, route and method. RenderHtml groups that
 * list by sunset date into status sections and wraps it with inline CSS and a script that filters
 * rows by status, by public or private API and by free text. The section order in RenderHtml
 * relies on the list arriving in Scan's order.
 */
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Weltetor.Wildcat.Shared.Attributes;
using Asp.Versioning;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Routing;

namespace Weltetor.Wildcat.Shared.Extensions.Deprecation;

/// <summary>
/// Holds no state: its only fields are the two constants, so each RenderHtml call rebuilds the
/// whole page from its arguments.
/// </summary>
public static class DeprecatedEndpointsPage
{
    /// <summary>
    /// Options may be null, in which case both prefixes normalize to empty and routes appear as
    /// their raw patterns. The result is ordered by sunset date, with null dates sorting as
    /// DateTime.MaxValue and therefore last, then by route and method; RenderHtml depends on that
    /// order.
    /// </summary>
    public static List<DeprecatedEndpointInfo> Scan(EndpointDataSource endpointDataSource, DeprecatedEndpointsPageOptions? options = null) =>
        endpointDataSource.Endpoints.OfType<RouteEndpoint>()
            .SelectMany(endpoint => {
                var deprecated = endpoint.Metadata.GetMetadata<DeprecatedAttribute>();
                if (deprecated is null)
                {
                    return Enumerable.Empty<DeprecatedEndpointInfo>();
                }

                // For endpoints not backed by a controller action this is null, so the entry gets
                // an empty controller name and falls back to the endpoint's display name for the
                // action.
                var action = endpoint.Metadata.GetMetadata<ControllerActionDescriptor>();
                // Without HTTP method metadata the route is listed once under the literal method
                // UNKNOWN, which has no method-specific colour rule in Styles.
                var methods = endpoint.Metadata.GetMetadata<HttpMethodMetadata>()?.HttpMethods ?? new[] { "UNKNOWN" };
                var isPublicApi = IsPublicApi(endpoint);
                // Public and private routes can be mounted under different prefixes; for example,
                // a PublicRoutePrefix of "/api/" normalizes to "/api".
                var prefix = NormalizePrefix(isPublicApi ? options?.PublicRoutePrefix : options?.PrivateRoutePrefix);
                // Leading slashes of the pattern are trimmed so exactly one slash joins it to the
                // prefix: prefix "/api" and pattern "/orders/{id:int}" give
                // "/api/orders/{id:int}", and with no prefix the result is "/orders/{id:int}".
                var routeTemplate = prefix + "/" + (endpoint.RoutePattern.RawText ?? string.Empty).TrimStart('/');

                // Cross product of resolved routes and methods: two versions and the methods GET
                // and DELETE yield four entries, all sharing the same controller, action, sunset,
                // message and public flag.
                return ResolveVersionedRoutes(endpoint, routeTemplate)
                    .SelectMany(route => methods.Select(method => new DeprecatedEndpointInfo(
                        method,
                        route,
                        action?.ControllerTypeInfo?.Name ?? string.Empty,
                        action?.ActionName ?? endpoint.DisplayName ?? string.Empty,
                        deprecated.DeprecationSunset,
                        deprecated.Message,
                        isPublicApi)));
            })
            .Distinct()
            .OrderBy(endpoint => endpoint.SunsetDate ?? DateTime.MaxValue)
            .ThenBy(endpoint => endpoint.Route)
            .ThenBy(endpoint => endpoint.HttpMethod)
            .ToList();

    /// <summary>
    /// Produces a complete HTML document. Section order below follows the order in which groups
    /// first appear, so the list is expected in Scan's order. An empty list renders only a
    /// placeholder paragraph, with no toolbar.
    /// </summary>
    public static string RenderHtml(List<DeprecatedEndpointInfo> endpoints, string? serviceName = null)
    {
        // One timestamp serves the whole render, so toolbar counts, section badges, relative times
        // and the "as of" line all classify dates against the same instant.
        var now = DateTime.UtcNow;
        var content = new StringBuilder();

        if (endpoints.Count == 0)
        {
            content.AppendLine("<p class=\"empty-state\">No deprecated endpoints in this service.</p>");
        }
        else
        {
            AppendToolbar(content, endpoints, now);

            // GroupBy keeps groups in order of first appearance, so with Scan's ordering the
            // groups run by ascending sunset date with the null-date group last.
            var groups = endpoints.GroupBy(endpoint => endpoint.SunsetDate).ToList();

            // Groups not yet past sunset come first, by ascending sunset date, undated last.
            foreach (var group in groups.Where(group => GetStatus(group.Key, now) != SunsetStatus.PastSunset))
            {
                AppendGroup(content, group, now);
            }

            // Descending date shows the most recently expired policies first.
            var pastSunset = groups.Where(group => GetStatus(group.Key, now) == SunsetStatus.PastSunset)
                .Reverse()
                .ToList();
            // The divider is emitted only when a past-sunset group exists; the script looks it up
            // by class and tolerates its absence.
            if (pastSunset.Count > 0)
            {
                content.AppendLine("<h2 class=\"divider\">Past sunset <span>These endpoints answer 405 Method Not Allowed.</span></h2>");
                foreach (var group in pastSunset)
                {
                    AppendGroup(content, group, now);
                }
            }

            // Hidden placeholder that the script reveals when the filters leave no visible row.
            content.AppendLine("<p id=\"no-match\" class=\"empty-state\" hidden>No deprecated endpoints match the filter.</p>");
        }

        var publicCount = endpoints.Count(endpoint => endpoint.IsPublicApi);
        // Encoded once and reused in both title and subtitle, since both are inserted into the
        // template unescaped.
        var encodedServiceName = WebUtility.HtmlEncode(serviceName ?? string.Empty);
        var title = encodedServiceName.Length == 0
            ? "Deprecated endpoints"
            : "Deprecated endpoints &middot; " + encodedServiceName;
        // Empty parts are dropped before joining, so a missing service name or zero public
        // endpoints leaves no stray separator; for example, no name, 3 endpoints and 1 public give
        // "3 endpoints · 1 in the public API · as of … UTC".
        var subtitle = string.Join(" &middot; ", new[]
        {
            encodedServiceName,
            CountEndpoints(endpoints.Count),
            publicCount > 0 ? $"{publicCount} in the public API" : string.Empty,
            "as of " + now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) + " UTC"
        }.Where(part => part.Length > 0));

        // Styles and Script are inserted as values because their CSS and JavaScript braces would
        // otherwise be read as interpolation holes in this single-$ raw string. The script comes
        // after the content, so the elements it queries already exist when it runs.
        return $"""
            <!DOCTYPE html>
            <html lang="en">
            <head>
                <meta charset="utf-8">
                <meta name="viewport" content="width=device-width, initial-scale=1">
                <title>{title}</title>
                <style>
            {Styles}
                </style>
            </head>
            <body>
                <div class="page">
                    <h1>Deprecated endpoints</h1>
                    <p class="subtitle">{subtitle}</p>
            {content}
                </div>
                <script>
            {Script}
                </script>
            </body>
            </html>
            """;
    }

    /// <summary>
    /// Builds the sticky filter bar. Status chips carry data-filter values equal to GetCssName
    /// output, which the script compares with each section's data-status.
    /// </summary>
    private static void AppendToolbar(StringBuilder content, List<DeprecatedEndpointInfo> endpoints, DateTime now)
    {
        // Counts per status for the chip badges; a status with no endpoints gets no key and
        // therefore no chip.
        var counts = endpoints.GroupBy(endpoint => GetStatus(endpoint.SunsetDate, now))
            .ToDictionary(group => group.Key, group => group.Count());

        content.AppendLine("<div class=\"toolbar\">");
        content.AppendLine("<div class=\"chips\" role=\"group\" aria-label=\"Filter by sunset status\">");
        // The All chip starts active with aria-pressed true, matching the script's initial
        // statusFilter of 'all'.
        content.AppendLine($"<button type=\"button\" class=\"chip active\" data-filter=\"all\" aria-pressed=\"true\"><span>All</span> <b>{endpoints.Count}</b></button>");

        // Enum declaration order sets chip order, so the chips run from the nearest sunset to past
        // sunset.
        foreach (var status in Enum.GetValues<SunsetStatus>().Where(counts.ContainsKey))
        {
            var css = GetCssName(status);
            content.AppendLine($"<button type=\"button\" class=\"chip status-{css}\" data-filter=\"{css}\" aria-pressed=\"false\">" +
                $"<span class=\"dot\"></span><span>{GetLabel(status)}</span> <b>{counts[status]}</b></button>");
        }

        content.AppendLine("</div>");

        var publicCount = endpoints.Count(endpoint => endpoint.IsPublicApi);
        // The API filter row appears only when at least one endpoint is public; without it the
        // script's apiChips list is empty and apiFilter stays 'all'.
        if (publicCount > 0)
        {
            content.AppendLine("<div class=\"chips\" role=\"group\" aria-label=\"Filter by API\">");
            content.AppendLine($"<button type=\"button\" class=\"chip active\" data-api-filter=\"all\" aria-pressed=\"true\"><span>All APIs</span> <b>{endpoints.Count}</b></button>");
            content.AppendLine($"<button type=\"button\" class=\"chip\" data-api-filter=\"private\" aria-pressed=\"false\"><span>Private</span> <b>{endpoints.Count - publicCount}</b></button>");
            content.AppendLine($"<button type=\"button\" class=\"chip api-public\" data-api-filter=\"public\" aria-pressed=\"false\"><span class=\"dot\"></span><span>Public API</span> <b>{publicCount}</b></button>");
            content.AppendLine("</div>");
        }

        // The script keys on this id. It is absent on an empty page, where the script returns
        // before reading the no-match element, which also doesn't exist then.
        content.AppendLine("<input type=\"search\" id=\"search\" placeholder=\"Filter by route, controller or action\" aria-label=\"Filter endpoints\">");
        content.AppendLine("</div>");
    }

    /// <summary>
    /// Renders one sunset-date section. All rows share the group key, so status, badge and heading
    /// are computed once per group.
    /// </summary>
    private static void AppendGroup(StringBuilder content, IGrouping<DateTime?, DeprecatedEndpointInfo> group, DateTime now)
    {
        var status = GetStatus(group.Key, now);
        var css = GetCssName(status);
        // Dated groups show the date plus a relative time and count, such as "in 12 days · 3
        // endpoints"; the undated group shows only the count.
        var heading = group.Key is { } sunset
            ? $"<span class=\"date\">{sunset.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)}</span>" +
                $"<span class=\"meta\">{DescribeTimeToSunset(sunset, now)} &middot; {CountEndpoints(group.Count())}</span>"
            : "<span class=\"meta\">" + CountEndpoints(group.Count()) + "</span>";

        // data-status is what the status chips filter on, and the past-sunset value also triggers
        // the dimmed table style in Styles.
        content.AppendLine($"<section class=\"group\" data-status=\"{css}\">");
        content.AppendLine($"<h3><span class=\"badge status-{css}\">{GetLabel(status)}</span>{heading}</h3>");
        content.AppendLine("<div class=\"table-wrap\"><table>");
        content.AppendLine("<thead><tr><th>Method</th><th>Route</th><th>Controller</th><th>Action</th></tr></thead>");
        content.AppendLine("<tbody>");

        foreach (var endpoint in group)
        {
            var method = WebUtility.HtmlEncode(endpoint.HttpMethod);
            // Encoding runs before the regex so the inserted span markup is not escaped; braces
            // survive encoding, so "/orders/{id}" becomes "/orders/<span
            // class="param">{id}</span>".
            var route = Regex.Replace(WebUtility.HtmlEncode(endpoint.Route), @"\{[^}]+\}", @"<span class=""param"">$0</span>");
            var apiBadge = endpoint.IsPublicApi ? "<span class=\"api-badge\" title=\"Public API, called with an API token\">Public API</span>" : string.Empty;

            // data-api feeds the script's API filter, whose values are 'public' and 'private'. The
            // method class is lowercased to match the .method-get style rules, so GET gives
            // method-get.
            content.AppendLine($"<tr data-api=\"{(endpoint.IsPublicApi ? "public" : "private")}\">" +
                $"<td><span class=\"method method-{method.ToLowerInvariant()}\">{method}</span></td>" +
                $"<td class=\"route\">{apiBadge}{route}</td>" +
                $"<td class=\"controller\">{WebUtility.HtmlEncode(endpoint.ControllerName)}</td>" +
                $"<td>{WebUtility.HtmlEncode(endpoint.ActionName)}</td></tr>");
        }

        content.AppendLine("</tbody>");
        content.AppendLine("</table></div>");
        content.AppendLine("</section>");
    }

    private static SunsetStatus GetStatus(DateTime? sunsetDate, DateTime now)
    {
        if (sunsetDate is not { } sunset)
        {
            return SunsetStatus.NoDate;
        }

        // A sunset exactly equal to now is not yet past; it falls into the one-month bucket.
        if (now > sunset)
        {
            return SunsetStatus.PastSunset;
        }

        // Whole days are truncated before bucketing: 30.9 days counts as 30 and is within one
        // month, 90.5 counts as 90 and is within three months, and 91.2 is scheduled. DateTime
        // comparison and subtraction ignore Kind, so a sunset value is measured as if it were UTC.
        return (int)(sunset - now).TotalDays switch
        {
            <= 30 => SunsetStatus.WithinOneMonth,
            > 90 => SunsetStatus.Scheduled,
            _ => SunsetStatus.WithinThreeMonths,
        };
    }

    /// <summary>
    /// The default arm covers PastSunset.
    /// </summary>
    private static string GetLabel(SunsetStatus status) => status switch
    {
        SunsetStatus.WithinOneMonth => "Within 1 month",
        SunsetStatus.WithinThreeMonths => "Within 3 months",
        SunsetStatus.Scheduled => "Scheduled",
        SunsetStatus.NoDate => "No sunset date",
        _ => "Past sunset"
    };

    /// <summary>
    /// These names are shared by the status-* classes and colour variables in Styles, the chips'
    /// data-filter values, and each section's data-status, which the script compares.
    /// </summary>
    private static string GetCssName(SunsetStatus status) => status switch
    {
        SunsetStatus.WithinOneMonth => "one-month",
        SunsetStatus.WithinThreeMonths => "three-months",
        SunsetStatus.Scheduled => "scheduled",
        SunsetStatus.NoDate => "no-date",
        _ => "past-sunset"
    };

    private static string DescribeTimeToSunset(DateTime sunset, DateTime now)
    {
        // Absolute value, then truncation to whole days: a sunset 36 hours away gives 1, and one
        // 36 hours ago also gives 1.
        var days = (int)Math.Abs((sunset - now).TotalDays);
        var span = days == 1 ? "1 day" : $"{days} days";

        // A past sunset less than a full day ago reads "today"; otherwise it reads like "3 days
        // ago".
        if (now > sunset)
        {
            return days == 0 ? "today" : span + " ago";
        }

        // A future sunset less than a day away reads "in less than a day"; otherwise it reads "in
        // 1 day" or "in 45 days".
        return days == 0 ? "in less than a day" : "in " + span;
    }

    /// <summary>
    /// Singular only for exactly one; zero reads "0 endpoints".
    /// </summary>
    private static string CountEndpoints(int count) => count == 1 ? "1 endpoint" : $"{count} endpoints";

    // An endpoint is public API when it is marked with [PublicApi] or its
    // authorization metadata names the ApiToken authentication scheme.
    private static bool IsPublicApi(RouteEndpoint endpoint)
    {
        if (endpoint.Metadata.GetMetadata<PublicApiAttribute>() is not null)
        {
            return true;
        }

        // Schemes arrive as one comma-separated string, and entries are trimmed, so "Bearer,
        // ApiToken" matches. The comparison is exact and case-sensitive, and null schemes count as
        // none.
        return endpoint.Metadata.GetOrderedMetadata<IAuthorizeData>()
            .Any(authorize => (authorize.AuthenticationSchemes ?? string.Empty)
                .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Contains("ApiToken"));
    }

    private static string NormalizePrefix(string? prefix)
    {
        // Only slashes are trimmed, not whitespace: "/api/" gives "/api", while null, empty or "/"
        // gives an empty prefix. The result never ends with a slash.
        var trimmedPrefix = (prefix ?? string.Empty).Trim('/');
        return trimmedPrefix.Length == 0 ? string.Empty : $"/{trimmedPrefix}";
    }

    // Versioned routes carry a segment constrained with ":apiVersion". Each
    // version the endpoint declares gets its own route; routes without version
    // metadata produce a single route.
    private static IEnumerable<string> ResolveVersionedRoutes(RouteEndpoint endpoint, string routeTemplate)
    {
        // Both explicit and implicit mappings are requested, and the declared versions of the
        // resulting model drive the expansion.
        var versions = endpoint.Metadata.GetMetadata<ApiVersionMetadata>()
            ?.Map(ApiVersionMapping.Explicit | ApiVersionMapping.Implicit)
            .DeclaredApiVersions;

        // With no versioning metadata or no declared versions, there is one route, with
        // constraints stripped so a "{version:apiVersion}" segment shows as "{version}".
        if (versions is null || versions.Count == 0)
        {
            return new[] { CleanRoute(routeTemplate) };
        }

        // Each declared version replaces the apiVersion segment with its "VVV" formatting, and the
        // remaining constraints are then stripped. The pattern only matches a segment whose sole
        // constraint is apiVersion; if no segment matches, every version yields the same route,
        // and those repeats go on to the Distinct step in Scan.
        return versions.Select(apiVersion => CleanRoute(
            Regex.Replace(routeTemplate, @"\{[^}:]+:apiVersion\}", apiVersion.ToString("VVV", CultureInfo.InvariantCulture))));
    }

    /// <summary>
    /// Drops all constraints from route parameters: "{id:int}" gives "{id}", and "{id:int:min(1)}"
    /// also gives "{id}". Parameters without a colon are untouched.
    /// </summary>
    private static string CleanRoute(string route) => Regex.Replace(route, @"\{([^}:]+):[^}]+\}", "{$1}");

    /// <summary>
    /// Declaration order is the display order of the toolbar chips, from nearest sunset to past
    /// sunset.
    /// </summary>
    private enum SunsetStatus
    {
        WithinOneMonth,
        WithinThreeMonths,
        Scheduled,
        NoDate,
        PastSunset
    }

    /// <summary>
    /// Status colour variables are named after GetCssName output and have a dark-scheme override
    /// block. The data-status rule near the end dims table bodies in past-sunset sections.
    /// </summary>
    private const string Styles = """
        :root {
            color-scheme: light dark;
            --bg: #f6f8fa;
            --surface: #ffffff;
            --text: #1f2328;
            --muted: #59636e;
            --border: #d1d9e0;
            --hover: #f6f8fa;
            --accent: #0969da;
            --one-month: #bc4c00;
            --one-month-bg: #fff1e5;
            --three-months: #9a6700;
            --three-months-bg: #fff8c5;
            --scheduled: #0969da;
            --scheduled-bg: #ddf4ff;
            --no-date: #59636e;
            --no-date-bg: #eff2f5;
            --past-sunset: #cf222e;
            --past-sunset-bg: #ffebe9;
            --one-month-dot: #fb8f44;
            --three-months-dot: #eac54f;
            --scheduled-dot: #54aeff;
            --no-date-dot: #afb8c1;
            --past-sunset-dot: #fa4549;
            --public: #1b7c83;
            --public-bg: #d8f3f5;
            --get: #0969da;
            --post: #1a7f37;
            --put: #9a6700;
            --patch: #8250df;
            --delete: #cf222e;
        }

        @media (prefers-color-scheme: dark) {
            :root {
                --bg: #0d1117;
                --surface: #151b23;
                --text: #f0f6fc;
                --muted: #9198a1;
                --border: #3d444d;
                --hover: #1d242c;
                --accent: #4493f8;
                --one-month: #ffa657;
                --one-month-bg: rgba(219, 109, 40, 0.15);
                --three-months: #e3b341;
                --three-months-bg: rgba(187, 128, 9, 0.15);
                --scheduled: #79c0ff;
                --scheduled-bg: rgba(56, 139, 253, 0.15);
                --no-date: #9198a1;
                --no-date-bg: rgba(110, 118, 129, 0.15);
                --past-sunset: #ff7b72;
                --past-sunset-bg: rgba(248, 81, 73, 0.15);
                --one-month-dot: #ffa657;
                --three-months-dot: #e3b341;
                --scheduled-dot: #79c0ff;
                --no-date-dot: #9198a1;
                --past-sunset-dot: #ff7b72;
                --public: #56d4dd;
                --public-bg: rgba(57, 197, 207, 0.15);
                --get: #79c0ff;
                --post: #56d364;
                --put: #e3b341;
                --patch: #d2a8ff;
                --delete: #ff7b72;
            }
        }

        * { box-sizing: border-box; }
        [hidden] { display: none !important; }
        body { margin: 0; background: var(--bg); color: var(--text); font: 14px/1.5 system-ui, -apple-system, "Segoe UI", Roboto, sans-serif; }
        .page { max-width: 72rem; margin: 0 auto; padding: 2rem 1rem 4rem; }
        h1 { margin: 0; font-size: 1.6rem; }
        .subtitle { margin: 0.25rem 0 1rem; color: var(--muted); }

        .toolbar { position: sticky; top: 0; z-index: 1; display: flex; flex-wrap: wrap; gap: 0.75rem; align-items: center; justify-content: space-between; padding: 0.75rem 0; margin-bottom: 1.25rem; background: var(--bg); border-bottom: 1px solid var(--border); }
        .chips { display: flex; flex-wrap: wrap; gap: 0.5rem; }
        .chip { display: inline-flex; align-items: center; gap: 0.4rem; padding: 0.3rem 0.75rem; border: 1px solid var(--border); border-radius: 999px; background: var(--surface); color: var(--text); font: inherit; cursor: pointer; }
        .chip:hover { border-color: var(--muted); }
        .chip.active { border-color: var(--accent); box-shadow: inset 0 0 0 1px var(--accent); }
        .chip b { font-variant-numeric: tabular-nums; }
        .chip .dot { width: 0.6rem; height: 0.6rem; border-radius: 50%; background: currentColor; }
        #search { flex: 1 1 16rem; max-width: 22rem; padding: 0.45rem 0.75rem; border: 1px solid var(--border); border-radius: 6px; background: var(--surface); color: var(--text); font: inherit; }
        #search:focus, .chip:focus-visible { outline: 2px solid var(--accent); outline-offset: 1px; }

        .group { margin-bottom: 1.25rem; background: var(--surface); border: 1px solid var(--border); border-radius: 8px; overflow: hidden; }
        .group h3 { display: flex; flex-wrap: wrap; align-items: center; gap: 0.6rem; margin: 0; padding: 0.7rem 1rem; font-size: 1rem; }
        .date { font-variant-numeric: tabular-nums; }
        .meta { color: var(--muted); font-size: 0.875rem; font-weight: normal; }
        .badge { padding: 0.1rem 0.6rem; border-radius: 999px; font-size: 0.75rem; font-weight: 600; }
        .status-one-month { color: var(--one-month); background: var(--one-month-bg); }
        .status-three-months { color: var(--three-months); background: var(--three-months-bg); }
        .status-scheduled { color: var(--scheduled); background: var(--scheduled-bg); }
        .status-no-date { color: var(--no-date); background: var(--no-date-bg); }
        .status-past-sunset { color: var(--past-sunset); background: var(--past-sunset-bg); }
        .chip.status-one-month, .chip.status-three-months, .chip.status-scheduled, .chip.status-no-date, .chip.status-past-sunset { background: var(--surface); }
        .chip > :not(.dot) { color: var(--text); }
        .chip.status-one-month .dot { background: var(--one-month-dot); }
        .chip.status-three-months .dot { background: var(--three-months-dot); }
        .chip.status-scheduled .dot { background: var(--scheduled-dot); }
        .chip.status-no-date .dot { background: var(--no-date-dot); }
        .chip.status-past-sunset .dot { background: var(--past-sunset-dot); }

        .table-wrap { overflow-x: auto; }
        table { width: 100%; min-width: 60rem; border-collapse: collapse; table-layout: fixed; }
        th, td { padding: 0.45rem 1rem; text-align: left; vertical-align: top; overflow-wrap: anywhere; }
        th { font-size: 0.7rem; font-weight: 600; letter-spacing: 0.05em; text-transform: uppercase; color: var(--muted); border-top: 1px solid var(--border); }
        th:nth-child(1) { width: 6.5rem; }
        th:nth-child(3) { width: 15rem; }
        th:nth-child(4) { width: 12rem; }
        tbody tr { border-top: 1px solid var(--border); }
        tbody tr:hover { background: var(--hover); }
        .method { display: inline-block; min-width: 3.9rem; padding: 0.05rem 0.4rem; border: 1px solid currentColor; border-radius: 4px; text-align: center; font: 600 0.72rem ui-monospace, SFMono-Regular, Consolas, monospace; }
        .method-get { color: var(--get); }
        .method-post { color: var(--post); }
        .method-put { color: var(--put); }
        .method-patch { color: var(--patch); }
        .method-delete { color: var(--delete); }
        .route { font: 0.8125rem ui-monospace, SFMono-Regular, Consolas, monospace; word-break: break-all; }
        .api-badge { display: inline-block; margin-right: 0.5rem; padding: 0 0.45rem; border-radius: 4px; font: 600 0.7rem system-ui, -apple-system, "Segoe UI", Roboto, sans-serif; color: var(--public); background: var(--public-bg); vertical-align: 1px; white-space: nowrap; }
        .chip.api-public .dot { background: var(--public); }
        .param { color: var(--muted); }
        .controller { color: var(--muted); }

        .divider { display: flex; flex-wrap: wrap; align-items: baseline; gap: 0.75rem; margin: 2.25rem 0 1rem; font-size: 1.1rem; }
        .divider span { color: var(--muted); font-size: 0.875rem; font-weight: normal; }
        .group[data-status="past-sunset"] tbody { opacity: 0.7; }
        .empty-state { padding: 3rem 1rem; text-align: center; color: var(--muted); background: var(--surface); border: 1px dashed var(--border); border-radius: 8px; }
        """;

    /// <summary>
    /// Filters rerun on every chip click and every search input. A row shows only if its section's
    /// status matches the status chip, its data-api matches the API chip, and its text contains the
    /// trimmed, lowercased query. A section hides when none of its rows show, and the divider hides
    /// when no past-sunset section is visible. The no-match message appears when no row is visible.
    /// Only one chip per chip group is active at a time.
    /// </summary>
    private const string Script = """
        (() => {
            const search = document.getElementById('search');
            if (!search) {
                return;
            }

            const statusChips = Array.from(document.querySelectorAll('.chip[data-filter]'));
            const apiChips = Array.from(document.querySelectorAll('.chip[data-api-filter]'));
            const divider = document.querySelector('.divider');
            const noMatch = document.getElementById('no-match');
            let statusFilter = 'all';
            let apiFilter = 'all';

            const applyFilters = () => {
                const query = search.value.trim().toLowerCase();
                let visibleRows = 0;

                document.querySelectorAll('.group').forEach(group => {
                    const statusMatches = statusFilter === 'all' || group.dataset.status === statusFilter;
                    let groupRows = 0;

                    group.querySelectorAll('tbody tr').forEach(row => {
                        const apiMatches = apiFilter === 'all' || row.dataset.api === apiFilter;
                        const show = statusMatches && apiMatches && (query === '' || row.textContent.toLowerCase().includes(query));
                        row.hidden = !show;
                        groupRows += show ? 1 : 0;
                    });

                    group.hidden = groupRows === 0;
                    visibleRows += groupRows;
                });

                if (divider) {
                    divider.hidden = !document.querySelector('.group[data-status="past-sunset"]:not([hidden])');
                }

                noMatch.hidden = visibleRows > 0;
            };

            const activate = (chips, chip) => chips.forEach(other => {
                other.classList.toggle('active', other === chip);
                other.setAttribute('aria-pressed', String(other === chip));
            });

            statusChips.forEach(chip => chip.addEventListener('click', () => {
                statusFilter = chip.dataset.filter;
                activate(statusChips, chip);
                applyFilters();
            }));

            apiChips.forEach(chip => chip.addEventListener('click', () => {
                apiFilter = chip.dataset.apiFilter;
                activate(apiChips, chip);
                applyFilters();
            }));

            search.addEventListener('input', applyFilters);
        })();
        """;
}
