/*
 * Gathers request-scoped log properties before the rest of the pipeline runs: the correlation id,
 * endpoint and route metadata, Guid route values and selected client headers. They are collected
 * into one dictionary and pushed onto Serilog's LogContext through PropertyBagEnricher while the
 * downstream delegate runs. The push is disposed when that call completes. Helpers add a property
 * only when a value is present and, for Guids, when it parses to a non-empty Guid.
 */
namespace Weltetor.Wildcat.Shared.Middlewares;

using Weltetor.Wildcat.Shared.Attributes;
using Weltetor.Wildcat.Shared.Services.Serilog;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Routing;
using Serilog.Context;

public class SerilogEnrichmentLoggingMiddleware
{
    #region Private members

    private readonly RequestDelegate _next;
    private readonly CorrelationId.Abstractions.ICorrelationContextAccessor _correlationContextAccessor;

    #endregion Private members

    #region Constructors

    public SerilogEnrichmentLoggingMiddleware(RequestDelegate next, CorrelationId.Abstractions.ICorrelationContextAccessor correlationContextAccessor)
    {
        _next = next;
        _correlationContextAccessor = correlationContextAccessor;
    }

    #endregion Constructors

    #region Methods

    public async Task Invoke(HttpContext context)
    {
        var properties = new Dictionary<string, object>(16);
        // A null accessor, a null context or an empty id adds no property.
        var correlationId = _correlationContextAccessor?.CorrelationContext?.CorrelationId;
        if (!string.IsNullOrEmpty(correlationId))
        {
            properties[Keys.XCorrelationId] = correlationId;
        }

        // Only a RouteEndpoint contributes endpoint metadata; with no endpoint set, or another
        // endpoint type, these properties are absent.
        if (context.GetEndpoint() is RouteEndpoint routeEndpoint)
        {
            properties[Keys.Endpoint] = routeEndpoint.DisplayName ?? string.Empty;
            properties[Keys.RoutePattern] = routeEndpoint.RoutePattern?.RawText ?? string.Empty;

            var isPublicApi = routeEndpoint.Metadata.GetMetadata<PublicApiAttribute>() != null;
            // Always set, true or false, for route endpoints, unlike the optional properties that
            // follow.
            properties[Keys.IsPublicApi] = isPublicApi;

            var authorizeData = routeEndpoint.Metadata.GetOrderedMetadata<IAuthorizeData>();
            if (authorizeData != null && authorizeData.Count > 0)
            {
                string schemes = null;
                // Joins non-empty scheme strings in metadata order; entries "Bearer", none and
                // "ApiKey" give "Bearer,ApiKey", and if no entry names a scheme the property is
                // left out.
                for (var i = 0; i < authorizeData.Count; i++)
                {
                    var scheme = authorizeData[i].AuthenticationSchemes;
                    if (string.IsNullOrEmpty(scheme))
                    {
                        continue;
                    }

                    schemes = schemes == null ? scheme : schemes + "," + scheme;
                }

                if (schemes != null)
                {
                    properties[Keys.AuthorizeScheme] = schemes;
                }
            }

            var actionDescriptor = routeEndpoint.Metadata.GetMetadata<ControllerActionDescriptor>();
            // Present only when the endpoint is an MVC controller action.
            if (actionDescriptor != null)
            {
                properties[Keys.ControllerName] = actionDescriptor.ControllerName ?? string.Empty;
                properties[Keys.ActionName] = actionDescriptor.ActionName ?? string.Empty;
            }
        }

        // Route value lookups ignore key case, so both an outletId and an OutletId route parameter
        // match.
        TryAddGuidRouteValue(context, "outletId", "OutletId", properties);
        TryAddGuidRouteValue(context, "tenantId", "TenantId", properties);

        var headers = context.Request.Headers;
        // ASP.NET Core header lookups ignore case, so the lowercase names in Keys match any casing
        // the client sends.
        TryAddHeader(headers, Keys.ClientHeader, Keys.Client, properties);
        TryAddHeader(headers, Keys.ClientVersionHeader, Keys.ClientVersion, properties);
        TryAddGuidHeader(headers, Keys.ClientIdHeader, Keys.ClientId, properties);
        TryAddValue(headers.UserAgent, Keys.UserAgent, properties);
        TryAddValue(headers.AcceptLanguage, Keys.AcceptLanguage, properties);

        // Properties are pushed only after all are collected, and the using block pops them
        // whether the downstream pipeline finishes or throws.
        using (LogContext.Push(new PropertyBagEnricher(properties)))
        {
            await _next.Invoke(context).ConfigureAwait(false);
        }
    }

    private static void TryAddGuidHeader(IHeaderDictionary headers, string headerName, string propertyName, Dictionary<string, object> fields)
    {
        // A header sent more than once becomes a comma-joined string that fails Guid parsing, so
        // the property is skipped; Guid.Empty is skipped as well.
        if (headers.TryGetValue(headerName, out var value) && Guid.TryParse(value.ToString(), out var guidValue) && guidValue != Guid.Empty)
        {
            fields[propertyName] = guidValue;
        }
    }

    private static void TryAddGuidRouteValue(HttpContext context, string routeKey, string propertyName, Dictionary<string, object> fields)
    {
        if (context.Request.RouteValues.TryGetValue(routeKey, out var value))
        {
            // Accepts an already-typed Guid or a string that parses to one; any other value type
            // is ignored.
            if (value is Guid id && id != Guid.Empty)
            {
                fields[propertyName] = id;
            }
            else if (value is string s && Guid.TryParse(s, out var parsed) && parsed != Guid.Empty)
            {
                fields[propertyName] = parsed;
            }
        }
    }

    private static void TryAddHeader(IHeaderDictionary headers, string headerName, string propertyName, Dictionary<string, object> fields)
    {
        if (headers.TryGetValue(headerName, out var value))
        {
            TryAddValue(value, propertyName, fields);
        }
    }

    private static void TryAddValue(Microsoft.Extensions.Primitives.StringValues value, string propertyName, Dictionary<string, object> fields)
    {
        // No values, or a single null or empty value, add nothing; several values are stored
        // comma-joined.
        if (!Microsoft.Extensions.Primitives.StringValues.IsNullOrEmpty(value))
        {
            fields[propertyName] = value.ToString();
        }
    }

    private static class Keys
    {
        public const string ClientHeader = "client";
        public const string ClientVersionHeader = "client-version";
        public const string Client = "Client";
        public const string ClientVersion = "ClientVersion";
        public const string ClientIdHeader = "clientid";
        public const string ClientId = "ClientId";
        public const string UserAgent = "UserAgent";
        public const string AcceptLanguage = "AcceptLanguage";
        public const string XCorrelationId = "XCorrelationId";
        public const string Endpoint = "Endpoint";
        public const string RoutePattern = "RoutePattern";
        public const string IsPublicApi = "IsPublicApi";
        public const string AuthorizeScheme = "AuthorizeScheme";
        public const string ControllerName = "ControllerName";
        public const string ActionName = "ActionName";
    }

    #endregion Methods
}
