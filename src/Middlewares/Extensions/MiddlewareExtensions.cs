/*
 * Adds one extension per middleware so that a host registers each with a single call. The order of
 * these calls in the host decides the pipeline order, because nothing here enforces one.
 * UseExcludeLogging also checks its options at startup.
 */
using Weltetor.Wildcat.Shared.ConfigurationOptions;
using Weltetor.Wildcat.Shared.Middlewares;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Options;
using System;

namespace Weltetor.Wildcat.Shared.Middlewares.Extensions;

public static class MiddlewareExtensions
{
    public static IApplicationBuilder UseDisposeRequestServicesMiddleware(this IApplicationBuilder builder)
    {
        return builder.UseMiddleware<DisposeRequestServicesMiddleware>();
    }

    public static IApplicationBuilder UseExceptions(this IApplicationBuilder builder)
    {
        return builder.UseMiddleware<ExceptionHandlerMiddleware>();
    }

    public static IApplicationBuilder UseRequestMonitoring(this IApplicationBuilder builder)
    {
        return builder.UseMiddleware<RequestMonitoringMiddleware>();
    }

    public static IApplicationBuilder UseResponseRewindMiddleware(this IApplicationBuilder builder)
    {
        return builder.UseMiddleware<ResponseRewindMiddleware>();
    }

    public static IApplicationBuilder UseSerilogEnrichmentLogging(this IApplicationBuilder builder)
    {
        return builder.UseMiddleware<SerilogEnrichmentLoggingMiddleware>();
    }

    public static IApplicationBuilder UseAddHeadersMiddleware(this IApplicationBuilder builder)
    {
        return builder.UseMiddleware<ExposeHeadersMiddleware>();
    }

    /// <summary>
    /// Startup fails here, before any request, if the logging options do not pass validation.
    /// </summary>
    public static IApplicationBuilder UseExcludeLogging(this IApplicationBuilder builder)
    {
        // The cast relies on IOptions being covariant. It works only if LoggingOptions implements
        // IConfigOptions; otherwise options is null and the next line throws.
        var options = builder.ApplicationServices.GetService(typeof(IOptions<LoggingOptions>)) as IOptions<IConfigOptions>;
        if (!options.Value.IsValid()) throw new InvalidOperationException($"Invalid option configuration for the type : {nameof(LoggingOptions)}.");

        return builder.UseMiddleware<ExcludeLoggingMiddleware>();
    }
}
