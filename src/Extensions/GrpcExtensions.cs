using System.Net;
using Grpc.Core;

namespace Weltetor.Wildcat.Shared.Extensions;

/// <summary>
/// Provides extension methods for converting gRPC status codes to HTTP status codes.
/// </summary>
public static class GrpcExtensions
{
    /// <summary>
    /// Converts a gRPC status code to an HTTP status code.
    /// </summary>
    /// <param name="grpcStatus">The gRPC status code to convert.</param>
    /// <returns>The corresponding HTTP status code.</returns>
    public static HttpStatusCode ToHttpStatusCode(this StatusCode grpcStatus)
    {
        // 499 has no HttpStatusCode member, so it is cast from the number for Cancelled.
        return grpcStatus switch
        {
            StatusCode.OK => HttpStatusCode.OK,
            StatusCode.Cancelled => (HttpStatusCode)499,
            StatusCode.Unknown => HttpStatusCode.InternalServerError,
            StatusCode.InvalidArgument => HttpStatusCode.BadRequest,
            StatusCode.DeadlineExceeded => HttpStatusCode.GatewayTimeout,
            StatusCode.NotFound => HttpStatusCode.NotFound,
            StatusCode.AlreadyExists => HttpStatusCode.Conflict,
            StatusCode.PermissionDenied => HttpStatusCode.Forbidden,
            StatusCode.ResourceExhausted => HttpStatusCode.TooManyRequests,
            StatusCode.FailedPrecondition => HttpStatusCode.BadRequest,
            StatusCode.Aborted => HttpStatusCode.Conflict,
            StatusCode.OutOfRange => HttpStatusCode.BadRequest,
            StatusCode.Unimplemented => HttpStatusCode.NotImplemented,
            StatusCode.Internal => HttpStatusCode.InternalServerError,
            StatusCode.Unavailable => HttpStatusCode.ServiceUnavailable,
            StatusCode.DataLoss => HttpStatusCode.InternalServerError,
            StatusCode.Unauthenticated => HttpStatusCode.Unauthorized,
            _ => HttpStatusCode.InternalServerError
        };
    }
}
