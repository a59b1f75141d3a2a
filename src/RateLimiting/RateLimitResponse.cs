/*
 * Writes a rate-limit refusal as problem-details JSON with the given status code and a Retry-After
 * header in seconds; the body names the policy and carries the code rate_limit_exceeded.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using System.Globalization;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.RateLimiting;

public static class RateLimitResponse
{
    public static Task WriteAsync(HttpContext context, int retryAfterSeconds, string policyName, int statusCode)
    {
        context.Response.StatusCode = statusCode;
        // Invariant culture keeps the header in plain digits; status and header are set before the
        // body starts the response.
        context.Response.Headers.RetryAfter = retryAfterSeconds.ToString(CultureInfo.InvariantCulture);

        var problem = new ProblemDetails
        {
            Status = statusCode,
            Title = "Rate limit exceeded",
            Detail = "Retry after the number of seconds in the Retry-After header."
        };
        problem.Extensions["code"] = "rate_limit_exceeded";
        problem.Extensions["policy"] = policyName;

        return context.Response.WriteAsJsonAsync(
            problem,
            options: null,
            contentType: "application/problem+json",
            cancellationToken: context.RequestAborted);
    }
}
