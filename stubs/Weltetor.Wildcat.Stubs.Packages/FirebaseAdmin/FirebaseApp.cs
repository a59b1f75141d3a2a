// Stand-in for the FirebaseAdmin package (Firebase Admin SDK): FirebaseApp, AppOptions, ErrorCode, FirebaseException.
using Google.Apis.Auth.OAuth2;

namespace FirebaseAdmin;

public sealed class AppOptions
{
    public GoogleCredential? Credential { get; set; }

    public string? ProjectId { get; set; }
}

/// <summary>
/// The process-wide default app; the stand-in keeps only the default one.
/// </summary>
public sealed class FirebaseApp
{
    private static readonly object Lock = new();

    private FirebaseApp(AppOptions options)
    {
        Options = options;
    }

    public static FirebaseApp? DefaultInstance { get; private set; }

    public AppOptions Options { get; }

    /// <summary>
    /// This stub has no Delete, which the SDK's FirebaseApp has, so the default app cannot be
    /// cleared and every Create after the first in a process throws.
    /// </summary>
    public static FirebaseApp Create(AppOptions options)
    {
        lock (Lock)
        {
            if (DefaultInstance != null)
            {
                throw new ArgumentException("The default FirebaseApp already exists.");
            }

            DefaultInstance = new FirebaseApp(options ?? throw new ArgumentNullException(nameof(options)));
            return DefaultInstance;
        }
    }
}

public enum ErrorCode
{
    InvalidArgument,
    FailedPrecondition,
    OutOfRange,
    Unauthenticated,
    PermissionDenied,
    NotFound,
    Conflict,
    Aborted,
    AlreadyExists,
    ResourceExhausted,
    Cancelled,
    DataLoss,
    Unknown,
    Internal,
    Unavailable,
    DeadlineExceeded
}

public class FirebaseException : Exception
{
    internal FirebaseException(ErrorCode errorCode, string message, Exception? inner = null)
        : base(message, inner)
    {
        ErrorCode = errorCode;
    }

    public ErrorCode ErrorCode { get; }
}
