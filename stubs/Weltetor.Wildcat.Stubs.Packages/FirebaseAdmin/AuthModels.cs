// Stand-in for the FirebaseAdmin package (Firebase Admin SDK): the FirebaseAdmin.Auth records, token and errors.
namespace FirebaseAdmin.Auth;

/// <summary>
/// Only six auth error codes exist here, while the SDK's enum has many more, such as
/// UidAlreadyExists and RevokedIdToken, so code that tests for those never sees them from this
/// stub.
/// </summary>
public enum AuthErrorCode
{
    EmailAlreadyExists,
    EmailNotFound,
    ExpiredIdToken,
    InvalidIdToken,
    UserDisabled,
    UserNotFound
}

public sealed class FirebaseAuthException : FirebaseException
{
    internal FirebaseAuthException(ErrorCode errorCode, string message, AuthErrorCode? authErrorCode = null, Exception? inner = null)
        : base(errorCode, message, inner)
    {
        AuthErrorCode = authErrorCode;
    }

    public AuthErrorCode? AuthErrorCode { get; }
}

public sealed class UserRecordArgs
{
    public string? Uid { get; set; }
    public string? Email { get; set; }
    public string? PhoneNumber { get; set; }
    public string? DisplayName { get; set; }
    public string? PhotoUrl { get; set; }
    public string? Password { get; set; }
    public bool? EmailVerified { get; set; }
    public bool? Disabled { get; set; }
}

public interface IUserInfo
{
    string Uid { get; }
    string? DisplayName { get; }
    string? Email { get; }
    string? PhoneNumber { get; }
    string? PhotoUrl { get; }
    string ProviderId { get; }
}

internal sealed record ProviderUserInfo(string Uid, string? DisplayName, string? Email, string? PhoneNumber, string? PhotoUrl, string ProviderId) : IUserInfo;

public sealed class UserMetadata
{
    internal UserMetadata(DateTime? creationTimestamp, DateTime? lastSignInTimestamp)
    {
        CreationTimestamp = creationTimestamp;
        LastSignInTimestamp = lastSignInTimestamp;
    }

    /// <summary>
    /// The SDK's UserMetadata also has a LastRefreshTimestamp, which this stub does not have.
    /// </summary>
    public DateTime? CreationTimestamp { get; }
    public DateTime? LastSignInTimestamp { get; }
}

/// <summary>
/// A snapshot of a stored user, as the SDK returns it.
/// </summary>
public sealed class UserRecord : IUserInfo
{
    internal UserRecord(string uid, string? email, string? phoneNumber, string? displayName, string? photoUrl, bool emailVerified, bool disabled,
        IUserInfo[] providerData, UserMetadata userMetaData, IReadOnlyDictionary<string, object> customClaims)
    {
        Uid = uid;
        Email = email;
        PhoneNumber = phoneNumber;
        DisplayName = displayName;
        PhotoUrl = photoUrl;
        EmailVerified = emailVerified;
        Disabled = disabled;
        ProviderData = providerData;
        UserMetaData = userMetaData;
        CustomClaims = customClaims;
    }

    public string Uid { get; }
    public string? Email { get; }
    public string? PhoneNumber { get; }
    public string? DisplayName { get; }
    public string? PhotoUrl { get; }
    public string ProviderId => "firebase";
    public bool EmailVerified { get; }
    public bool Disabled { get; }
    public IUserInfo[] ProviderData { get; }
    public UserMetadata UserMetaData { get; }
    public IReadOnlyDictionary<string, object> CustomClaims { get; }
}

/// <summary>
/// A verified ID token; Claims holds every payload claim but the registered ones (iss, aud, sub, iat, exp).
/// </summary>
public sealed class FirebaseToken
{
    internal FirebaseToken(string issuer, string subject, string audience, long expirationTimeSeconds, long issuedAtTimeSeconds, IReadOnlyDictionary<string, object> claims)
    {
        Issuer = issuer;
        Subject = subject;
        Audience = audience;
        ExpirationTimeSeconds = expirationTimeSeconds;
        IssuedAtTimeSeconds = issuedAtTimeSeconds;
        Claims = claims;
    }

    public string Issuer { get; }
    public string Subject { get; }
    public string Audience { get; }
    public long ExpirationTimeSeconds { get; }
    public long IssuedAtTimeSeconds { get; }
    public string Uid => Subject;
    public IReadOnlyDictionary<string, object> Claims { get; }
}
