/*
 * Translates an exception into the parts of an error response: a JSON body, an HTTP status code
 * and an optional Guid error code. Each mapping is a type switch tried top to bottom, so the first
 * matching arm wins. A non-null status from an IMiddlewareExceptionHandler overrides the built-in
 * mapping.
 */
namespace Weltetor.Wildcat.Shared.Middlewares.Helpers;

using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Middlewares.Interfaces;
using MongoDB.Driver;
using Newtonsoft.Json;
using StackExchange.Redis;

public static class ExceptionHandlerHelper
{
    #region Methods

    public static string GetResult(Exception exception, JsonSerializerSettings jsonSerializerSettings = null)
    {
        // Defaults to no details, so unlisted exception types expose only their message.
        return GetResult(exception, jsonSerializerSettings, includeDetails: false);
    }

    public static string GetResult(Exception exception, JsonSerializerSettings jsonSerializerSettings, bool includeDetails)
    {
        // Listed exception types serialize their chosen fields; includeDetails only affects other
        // types, adding the full type name and stack trace.
        return exception switch
        {
            BadRequestException e => JsonConvert.SerializeObject(new { e.Message, e.ErrorCode, e.AdditionalData }, jsonSerializerSettings),
            RequestException e => JsonConvert.SerializeObject(new { e.Message, e.ResponseObject }, jsonSerializerSettings),
            LockedException e => JsonConvert.SerializeObject(new { e.ObjectId, e.ObjectType, e.Timeout }, jsonSerializerSettings),
            NotFoundException e => JsonConvert.SerializeObject(new { e.Message, e.ErrorCode }, jsonSerializerSettings),
            _ when includeDetails => JsonConvert.SerializeObject(new { exception.Message, Type = exception.GetType().FullName, exception.StackTrace }, jsonSerializerSettings),
            _ => JsonConvert.SerializeObject(new { exception.Message }, jsonSerializerSettings),
        };
    }

    public static string GetGenericErrorResult(JsonSerializerSettings jsonSerializerSettings = null)
    {
        // Fixed text that carries nothing from any exception.
        return JsonConvert.SerializeObject(new { Message = "An unexpected error occurred." }, jsonSerializerSettings);
    }

    public static int GetHttpStatusCode(Exception ex, IMiddlewareExceptionHandler middlewareExceptionHandler = null)
    {
        // A null handler or a null answer falls through to the built-in mapping below.
        var statusCode = middlewareExceptionHandler?.GetStatusCode(ex);
        if (statusCode != null)
        {
            return statusCode.Value;
        }

        // Example: a RequestException with response code 502 yields 502, a NotFoundException<T>
        // yields 404 through the generic-definition check, a Redis timeout yields 423, and an
        // unmatched type yields 500.
        return ex switch
        {
            BadRequestException or ValidationException => 400,
            RequestException e => (int)e.ResponseCode,
            LockedException => 423,
            UnauthorizedException => 401,
            ForbiddenException => 403,
            NotFoundException => 404,
            _ when ex.GetType().IsGenericType && ex.GetType().GetGenericTypeDefinition() == typeof(NotFoundException<>) => 404,
            MongoWaitQueueFullException or MongoConnectionException { ContainsTimeoutException: true } or RedisTimeoutException => 423,
            _ when ex.IsCancel() => 499,
            _ => 500
        };
    }

    public static Guid? GetErrorCode(Exception ex)
    {
        // Only these three types carry an error code; every other exception gives null.
        return ex switch
        {
            BadRequestException e => e.ErrorCode,
            NotFoundException e => e.ErrorCode,
            PrintException e => e.ErrorCode,
            _ => null,
        };
    }

    #endregion Methods
}
