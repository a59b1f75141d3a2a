using System.Globalization;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

using Weltetor.Wildcat.Shared.Constants;
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.Attributes;

/// <summary>
/// Marks an API endpoint as deprecated. Adds 'Deprecation' header and optionally 'Deprecation-Sunset' header (if sunset date provided).
/// Logs warning if the endpoint is used and the sunset date is within 3 months.
/// Logs error if:
///     - the call occurs within 1 month of sunset date, or
///     - the sunset date has passed, in which case a 405 Method Not Allowed response is returned.
/// </summary>
/// <param name="dateTime">Date and time the endpoint will be deprecated. Use RFC 1123 format ("Wed, 21 Oct 2015 07:28:00 GMT")</param>
/// <param name="message">Optional instructions on what to use instead</param>
public class DeprecatedAttribute(string? dateTime = null, string? message = null) : ActionFilterAttribute
{
    /// <summary>
    /// These windows are compared against whole days truncated toward zero. At 30.9 days left, the
    /// count is 30, so the call logs as an error.
    /// </summary>
    internal const int ErrorWindowDays = 30; // 1 month
    internal const int WarningWindowDays = 90; // 3 months

    public string Message { get; } = string.IsNullOrEmpty(message)
        ? "This API endpoint is deprecated and will be removed in a future version, use a newer version."
        : message;
    /// <summary>
    /// When no date is given there is no sunset, so no header is added and no 405 is returned.
    /// </summary>
    public DateTime? DeprecationSunset { get; } = dateTime != null ? ParseSunset(dateTime) : null;

    private static DateTime ParseSunset(string dateTime)
    {
        // The invariant culture is tried first, so RFC 1123 text parses on any server, then the
        // current culture. An unparsable string throws instead of becoming a past date.
        if(DateTime.TryParse(dateTime, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var parsedDate))
            return parsedDate;
        if(DateTime.TryParse(dateTime, out parsedDate))
            return parsedDate;
        throw new FormatException($"Invalid deprecation sunset date: '{dateTime}'.");
    }

    public override void OnActionExecuting(ActionExecutingContext context)
    {
        // Logging runs before the sunset check, so calls past the sunset are still logged at Error
        // before being rejected.
        LogDeprecatedEndpointUsage(context);

        // The Deprecation header carries the message text, and it is added even to the 405
        // response.
        context.HttpContext.Response.Headers.Append("Deprecation", Message);

        if(DeprecationSunset.HasValue)
        {
            if(DateTime.UtcNow > DeprecationSunset.Value)
            {
                // Setting Result short-circuits the action. Returning here skips both the Sunset
                // header and the base call.
                context.Result = new ObjectResult(new Error<string>("UnsupportedApiVersion")) { StatusCode = 405 };
                return;
            }

            context.HttpContext.Response.Headers.Append("Deprecation-Sunset", DeprecationSunset.Value.ToString("o", CultureInfo.InvariantCulture));
        }

        base.OnActionExecuting(context);
    }

    private void LogDeprecatedEndpointUsage(ActionExecutingContext context)
    {
        // Without a sunset date nothing is logged, however long the endpoint has been deprecated.
        if(DeprecationSunset is not DateTime sunsetDate)
            return;

        var utcNow = DateTime.UtcNow;
        var daysUntilSunset = (int)(sunsetDate - utcNow).TotalDays;

        // Determine log severity based on time until sunset
        LogLevel logLevel;
        string timeframe;

        // This is checked before the day count, because a day count truncated toward zero is 0
        // during the first day after the sunset.
        if(utcNow > sunsetDate)
        {
            logLevel = LogLevel.Error;
            timeframe = "after its sunset date";
        }
        else if(daysUntilSunset <= ErrorWindowDays)
        {
            logLevel = LogLevel.Error;
            timeframe = "within 1 month of sunset";
        }
        else if(daysUntilSunset <= WarningWindowDays)
        {
            logLevel = LogLevel.Warning;
            timeframe = "within 3 months of sunset";
        }
        else
        {
            return;
        }

        // The logger is resolved optionally, so a missing registration only skips logging and
        // never fails the request.
        var logger = context.HttpContext.RequestServices
            .GetService<ILogger<DeprecatedAttribute>>();

        if(logger == null)
            return;

        // Extract consumer info from request headers
        var clientApp = (string?)context.HttpContext.Request.Headers["client"];
        var clientAppVersion = (string?)context.HttpContext.Request.Headers["client-version"];
        var requestMethod = context.HttpContext.Request.Method;
        var requestPath = context.HttpContext.Request.Path.ToString();

        // The :l format writes the timeframe without quotes. LogType gives a fixed tag for
        // filtering these entries.
        logger.Log(
            logLevel,
            "Deprecated endpoint called {SunsetWindow:l}. LogType: {LogType}, ClientApp: {ClientApp}, ClientAppVersion: {ClientAppVersion}, RequestMethod: {RequestMethod}, RequestPath: {RequestPath}, DeprecationSunsetDate: {DeprecationSunsetDate}, DaysUntilSunset: {DaysUntilSunset}, DeprecationMessage: {DeprecationMessage}",
            timeframe,
            "DeprecatedEndpoint",
            clientApp,
            clientAppVersion,
            requestMethod,
            requestPath,
            sunsetDate,
            daysUntilSunset,
            Message);
    }
}
