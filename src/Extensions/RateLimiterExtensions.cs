/*
 * Registers two named concurrency limiters, GlobalConcurrency and MenuTreeConcurrency, on ASP.NET
 * Core rate limiter options. Both take queue order and queue length from the same
 * RateLimitingOptions but have separate permit limits. It also installs a rejection handler that
 * resolves services from the request's scope, picks the status code from the caller's client
 * context, writes a JSON error body and logs the request path. TClientContext selects which
 * IClientContextService is resolved, so that service must be registered, or GetRequiredService
 * throws when a request is rejected.
 */
namespace Weltetor.Wildcat.Shared.Extensions;

using System.Net;
using System.Threading.RateLimiting;
using Weltetor.Wildcat.Shared.ConfigurationOptions;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Models.ClientContexts;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.Services.ClientContexts;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.RateLimiting;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

public static class RateLimiterExtensions
{
    public static void AddConcurrencyRateLimiters<TClientContext>(this RateLimiterOptions options,
        RateLimitingOptions rateLimitingOptions)
        where TClientContext : IClientContext
    {
        options.AddConcurrencyLimiter("GlobalConcurrency", concurrencyOptions =>
            {
                concurrencyOptions.PermitLimit = rateLimitingOptions.PermitLimit;
                concurrencyOptions.QueueProcessingOrder = rateLimitingOptions.QueueProcessingOrder;
                concurrencyOptions.QueueLimit = rateLimitingOptions.QueueLimit;
            })
            .AddConcurrencyLimiter("MenuTreeConcurrency", concurrencyOptions =>
            {
                concurrencyOptions.PermitLimit = rateLimitingOptions.MenuTreePermitLimit;
                concurrencyOptions.QueueProcessingOrder = rateLimitingOptions.QueueProcessingOrder;
                concurrencyOptions.QueueLimit = rateLimitingOptions.QueueLimit;
            });
        // OnRejected belongs to the options as a whole, so requests rejected by either named
        // limiter get this same response.
        options.OnRejected = async (context, cancellationToken) =>
        {
            var clientContextService =
                context.HttpContext.RequestServices.GetRequiredService<IClientContextService<TClientContext>>();
            var logger = context.HttpContext.RequestServices.GetRequiredService<Serilog.ILogger>();
            var environmentService = context.HttpContext.RequestServices.GetRequiredService<IEnvironmentService>();

            var clientContext = await clientContextService.GetClientContextAsync(cancellationToken);
            // 423 Locked is the default, and a missing client context keeps it; only the client
            // named below, at or above PosVersion, gets 429 Too Many Requests.
            var statusCode = HttpStatusCode.Locked;
            if (clientContext != null)
            {
                // The client name is compared with ==, which is exact and case-sensitive.
                if (clientContext.Client == "weltetor go pos" &&
                    clientContext.ParsedClientVersion >= rateLimitingOptions.PosVersion)
                    statusCode = HttpStatusCode.TooManyRequests;
                else
                    statusCode = HttpStatusCode.Locked;
            }

            // The status code is set before writing the body, because the response headers are
            // sent once the body starts.
            context.HttpContext.Response.StatusCode = (int)statusCode;
            await context.HttpContext.Response.WriteAsync(
                JsonConvert.SerializeObject(new Error<string>("Rate limit exceeded. Please try again later."), environmentService.DefaultJsonSerializerSettings),
                cancellationToken);

            logger.Error("Rate limit exceeded for endpoint: {path}", context.HttpContext.Request.Path);
        };
    }
}
