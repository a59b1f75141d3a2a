using Weltetor.Wildcat.Shared.Middlewares.Helpers;
using Weltetor.Wildcat.Shared.Middlewares.Interfaces;
using Microsoft.AspNetCore.Http;
using Serilog;

namespace Weltetor.Wildcat.Shared.Middlewares;

/// <summary>
/// Catches exceptions from the rest of the pipeline and answers them with the status code and JSON
/// body that <see cref="ExceptionHandlerHelper"/> maps them to. An optional
/// <see cref="IMiddlewareExceptionHandler"/> decides which exceptions are handled here and may
/// override the status code; the rest are rethrown.
/// </summary>
public class ExceptionHandlerMiddleware
{
    private readonly RequestDelegate _next;
    private readonly ILogger _logger;
    private readonly IMiddlewareExceptionHandler _middlewareExceptionHandler;

    public ExceptionHandlerMiddleware(RequestDelegate next, ILogger logger, IMiddlewareExceptionHandler middlewareExceptionHandler = null)
    {
        _next = next;
        _logger = logger.ForContext<ExceptionHandlerMiddleware>();
        _middlewareExceptionHandler = middlewareExceptionHandler;
    }

    public async Task Invoke(HttpContext context)
    {
        try
        {
            await _next(context);
        }
        catch (Exception ex) when (_middlewareExceptionHandler == null || _middlewareExceptionHandler.IsHandleable(ex))
        {
            var statusCode = ExceptionHandlerHelper.GetHttpStatusCode(ex, _middlewareExceptionHandler);

            // Unexpected errors answer with a generic body, so their messages stay in the log.
            if (statusCode >= 500)
                _logger.Error(ex, "Request {Method} {Path} failed with {StatusCode}", context.Request.Method, context.Request.Path.Value, statusCode);
            else
                _logger.Warning(ex, "Request {Method} {Path} answered {StatusCode}", context.Request.Method, context.Request.Path.Value, statusCode);

            context.Response.StatusCode = statusCode;
            context.Response.ContentType = "application/json";
            await context.Response.WriteAsync(statusCode >= 500 ? ExceptionHandlerHelper.GetGenericErrorResult() : ExceptionHandlerHelper.GetResult(ex));
        }
    }
}
