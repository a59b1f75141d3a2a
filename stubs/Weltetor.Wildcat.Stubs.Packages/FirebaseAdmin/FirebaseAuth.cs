// Stand-in for the FirebaseAdmin package (Firebase Admin SDK): FirebaseAuth over Firebase Authentication, a sign-in
// service that is not rebuilt. Users are kept in memory; ID tokens and custom tokens are RS256 JWTs signed with the app's
// service-account key (a local key). SignInWithPasswordAsync is no Admin SDK member: it stands in for the client sign-in
// call (accounts:signInWithPassword) that issues ID tokens.
using System.Security.Cryptography;
using System.Text;
using Google.Apis.Auth.OAuth2;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FirebaseAdmin.Auth;

public sealed class FirebaseAuth
{
    private const string CustomTokenAudience = "https://identitytoolkit.googleapis.com/google.identity.identitytoolkit.v1.IdentityToolkit";
    private static readonly string[] RegisteredClaims = ["iss", "aud", "sub", "iat", "exp"];
    private static readonly object DefaultLock = new();
    private static FirebaseAuth? _defaultInstance;

    private readonly object _lock = new();
    private readonly Dictionary<string, StoredUser> _users = new();
    private readonly ServiceAccountCredential _credential;
    private readonly string _projectId;

    private FirebaseAuth(FirebaseApp app)
    {
        // The SDK accepts other credentials, signs custom tokens through a service account or the
        // IAM API, and checks ID tokens against Google's published certificates. Here a
        // service-account credential is required as soon as DefaultInstance is first read, and its
        // key is used both to sign and to verify.
        _credential = app.Options.Credential?.UnderlyingCredential as ServiceAccountCredential
            ?? throw new InvalidOperationException("The Firebase stand-in signs tokens with a service-account credential.");
        _projectId = app.Options.ProjectId ?? _credential.ProjectId
            ?? throw new InvalidOperationException("No project id in the app options or the service-account credential.");
    }

    /// <summary>
    /// Null until the default app is created.
    /// </summary>
    public static FirebaseAuth? DefaultInstance
    {
        get
        {
            var app = FirebaseApp.DefaultInstance;

            if (app == null)
            {
                return null;
            }

            lock (DefaultLock)
            {
                return _defaultInstance ??= new FirebaseAuth(app);
            }
        }
    }

    private string Issuer => $"https://securetoken.google.com/{_projectId}";

    public Task<UserRecord> CreateUserAsync(UserRecordArgs args, CancellationToken cancellationToken = default)
    {
        CheckArgs(args);

        lock (_lock)
        {
            var uid = args.Uid ?? NewUid();

            if (_users.ContainsKey(uid))
            {
                // The SDK reports a uid that is already taken with AuthErrorCode.UidAlreadyExists,
                // but this exception carries no auth error code.
                throw new FirebaseAuthException(ErrorCode.AlreadyExists, "The user with the provided uid already exists (UID_EXISTS).");
            }

            CheckEmailFree(args.Email, uid);

            var user = new StoredUser(uid) { Created = DateTime.UtcNow };
            Apply(user, args);
            _users.Add(uid, user);

            return Task.FromResult(user.ToRecord());
        }
    }

    public Task<UserRecord> GetUserAsync(string uid, CancellationToken cancellationToken = default)
    {
        lock (_lock)
        {
            return Task.FromResult(Find(uid).ToRecord());
        }
    }

    public Task<UserRecord> GetUserByEmailAsync(string email, CancellationToken cancellationToken = default)
    {
        lock (_lock)
        {
            return Task.FromResult((FindByEmail(email) ?? throw UserNotFound()).ToRecord());
        }
    }

    /// <summary>
    /// Changes the fields that are set in args; the uid names the user.
    /// </summary>
    public Task<UserRecord> UpdateUserAsync(UserRecordArgs args, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrEmpty(args.Uid))
        {
            throw new ArgumentException("Uid must not be null or empty.");
        }

        CheckArgs(args);

        lock (_lock)
        {
            var user = Find(args.Uid);
            CheckEmailFree(args.Email, user.Uid);
            Apply(user, args);

            return Task.FromResult(user.ToRecord());
        }
    }

    public Task DeleteUserAsync(string uid, CancellationToken cancellationToken = default)
    {
        lock (_lock)
        {
            if (!_users.Remove(uid))
            {
                throw UserNotFound();
            }
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Replaces the user's whole custom claim set; the claims show in ID tokens issued afterwards.
    /// </summary>
    public Task SetCustomUserClaimsAsync(string uid, IReadOnlyDictionary<string, object>? claims, CancellationToken cancellationToken = default)
    {
        lock (_lock)
        {
            // The SDK rejects reserved claim names and a claim set longer than 1000 characters of
            // JSON, but here any dictionary is stored. In SignInWithPasswordAsync, a claim named
            // like a token field, such as "sub" or "exp", is then overwritten by that field.
            Find(uid).CustomClaims = claims == null ? new Dictionary<string, object>() : new Dictionary<string, object>(claims);
        }

        return Task.CompletedTask;
    }

    public Task<string> CreateCustomTokenAsync(string uid, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrEmpty(uid) || uid.Length > 128)
        {
            throw new ArgumentException("uid must not be null or empty, and not longer than 128 characters.");
        }

        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var payload = new JObject { ["iss"] = _credential.Id, ["sub"] = _credential.Id, ["aud"] = CustomTokenAudience, ["iat"] = now, ["exp"] = now + 3600, ["uid"] = uid };

        return Task.FromResult(Sign(payload));
    }

    public Task<FirebaseToken> VerifyIdTokenAsync(string idToken, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrEmpty(idToken))
        {
            throw new ArgumentException("idToken must not be null or empty.");
        }

        var parts = idToken.Split('.');

        if (parts.Length != 3)
        {
            throw InvalidIdToken("Incorrect number of segments in ID token.");
        }

        JObject header, payload;
        bool signed;

        try
        {
            header = JObject.Parse(Encoding.UTF8.GetString(Base64UrlDecode(parts[0])));
            payload = JObject.Parse(Encoding.UTF8.GetString(Base64UrlDecode(parts[1])));
            signed = _credential.Key.VerifyData(Encoding.ASCII.GetBytes($"{parts[0]}.{parts[1]}"), Base64UrlDecode(parts[2]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }
        catch (Exception exception) when (exception is FormatException or JsonException)
        {
            throw InvalidIdToken("Failed to decode the ID token.", exception);
        }

        if ((string?)header["alg"] != "RS256" || !signed)
        {
            throw InvalidIdToken("Firebase ID token has an invalid signature.");
        }

        if ((string?)payload["aud"] != _projectId || (string?)payload["iss"] != Issuer)
        {
            throw InvalidIdToken("Firebase ID token has an incorrect audience or issuer.");
        }

        var subject = (string?)payload["sub"];

        if (string.IsNullOrEmpty(subject) || subject.Length > 128)
        {
            throw InvalidIdToken("Firebase ID token has no valid subject.");
        }

        var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        var issuedAt = (long?)payload["iat"] ?? long.MaxValue;
        var expires = (long?)payload["exp"] ?? 0;

        if (issuedAt > now + 300)
        {
            throw InvalidIdToken("Firebase ID token was issued in the future.");
        }

        if (expires <= now)
        {
            throw new FirebaseAuthException(ErrorCode.InvalidArgument, "Firebase ID token has expired.", AuthErrorCode.ExpiredIdToken);
        }

        var claims = payload.ToObject<Dictionary<string, object>>()!;

        foreach (var registered in RegisteredClaims)
        {
            claims.Remove(registered);
        }

        return Task.FromResult(new FirebaseToken((string)payload["iss"]!, subject, (string)payload["aud"]!, expires, issuedAt, claims));
    }

    public Task<string> GeneratePasswordResetLinkAsync(string email, CancellationToken cancellationToken = default)
    {
        return Task.FromResult(ActionLink(email, "resetPassword"));
    }

    public Task<string> GenerateEmailVerificationLinkAsync(string email, CancellationToken cancellationToken = default)
    {
        return Task.FromResult(ActionLink(email, "verifyEmail"));
    }

    /// <summary>
    /// Stand-in for the client sign-in with e-mail and password: returns an ID token good for one hour that carries the
    /// user's custom claims as they are now.
    /// </summary>
    public Task<string> SignInWithPasswordAsync(string email, string password, CancellationToken cancellationToken = default)
    {
        lock (_lock)
        {
            var user = FindByEmail(email);

            if (user?.PasswordHash == null || !CryptographicOperations.FixedTimeEquals(user.PasswordHash, Hash(password, user.Salt)))
            {
                throw new FirebaseAuthException(ErrorCode.InvalidArgument, "The supplied credentials are invalid (INVALID_LOGIN_CREDENTIALS).");
            }

            if (user.Disabled)
            {
                throw new FirebaseAuthException(ErrorCode.InvalidArgument, "The user account has been disabled (USER_DISABLED).", AuthErrorCode.UserDisabled);
            }

            user.LastSignIn = DateTime.UtcNow;
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var payload = JObject.FromObject(user.CustomClaims);
            payload["iss"] = Issuer;
            payload["aud"] = _projectId;
            payload["auth_time"] = now;
            payload["user_id"] = user.Uid;
            payload["sub"] = user.Uid;
            payload["iat"] = now;
            payload["exp"] = now + 3600;
            payload["email"] = user.Email;
            payload["email_verified"] = user.EmailVerified;
            payload["firebase"] = new JObject { ["identities"] = new JObject { ["email"] = new JArray(user.Email!) }, ["sign_in_provider"] = "password" };

            return Task.FromResult(Sign(payload));
        }
    }

    private string ActionLink(string email, string mode)
    {
        if (string.IsNullOrEmpty(email))
        {
            throw new ArgumentException("Email must not be null or empty.");
        }

        lock (_lock)
        {
            if (FindByEmail(email) == null)
            {
                throw new FirebaseAuthException(ErrorCode.NotFound, "There is no user record corresponding to the provided email (EMAIL_NOT_FOUND).", AuthErrorCode.EmailNotFound);
            }
        }

        // The link is built here and its oobCode is random and kept nowhere, so unlike a link from
        // the service it cannot be used to reset a password or verify an address.
        return $"https://{_projectId}.firebaseapp.com/__/auth/action?mode={mode}&oobCode={NewUid()}&lang=en";
    }

    private string Sign(JObject payload)
    {
        var header = new JObject { ["alg"] = "RS256", ["typ"] = "JWT", ["kid"] = _credential.KeyId };
        var signingInput = $"{Base64UrlEncode(Encoding.UTF8.GetBytes(header.ToString(Formatting.None)))}.{Base64UrlEncode(Encoding.UTF8.GetBytes(payload.ToString(Formatting.None)))}";
        var signature = _credential.Key.SignData(Encoding.ASCII.GetBytes(signingInput), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

        return $"{signingInput}.{Base64UrlEncode(signature)}";
    }

    /// <summary>
    /// Only the password length and the e-mail form are checked. The SDK also throws
    /// ArgumentException for a uid over 128 characters, a phone number not starting with '+', and
    /// an empty display name or photo URL, all of which pass here.
    /// </summary>
    private static void CheckArgs(UserRecordArgs args)
    {
        if (args.Password != null && args.Password.Length < 6)
        {
            throw new ArgumentException("Password must be at least 6 characters long.");
        }

        // The server's own check of the address, reported as it reports it.
        if (args.Email != null && !System.Text.RegularExpressions.Regex.IsMatch(args.Email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
        {
            throw new FirebaseAuthException(ErrorCode.InvalidArgument, "The email address is improperly formatted (INVALID_EMAIL).");
        }
    }

    private void CheckEmailFree(string? email, string uid)
    {
        var owner = email == null ? null : FindByEmail(email);

        if (owner != null && owner.Uid != uid)
        {
            throw new FirebaseAuthException(ErrorCode.AlreadyExists, "The user with the provided email already exists (EMAIL_EXISTS).", AuthErrorCode.EmailAlreadyExists);
        }
    }

    private static void Apply(StoredUser user, UserRecordArgs args)
    {
        user.Email = args.Email ?? user.Email;
        user.PhoneNumber = args.PhoneNumber ?? user.PhoneNumber;
        user.DisplayName = args.DisplayName ?? user.DisplayName;
        user.PhotoUrl = args.PhotoUrl ?? user.PhotoUrl;
        user.EmailVerified = args.EmailVerified ?? user.EmailVerified;
        user.Disabled = args.Disabled ?? user.Disabled;

        if (args.Password != null)
        {
            user.Salt = RandomNumberGenerator.GetBytes(16);
            user.PasswordHash = Hash(args.Password, user.Salt);
        }
    }

    private StoredUser Find(string uid)
    {
        return _users.TryGetValue(uid ?? string.Empty, out var user) ? user : throw UserNotFound();
    }

    private StoredUser? FindByEmail(string email)
    {
        return _users.Values.FirstOrDefault(i => string.Equals(i.Email, email, StringComparison.OrdinalIgnoreCase));
    }

    private static FirebaseAuthException UserNotFound()
    {
        return new FirebaseAuthException(ErrorCode.NotFound, "No user record found for the given identifier (USER_NOT_FOUND).", AuthErrorCode.UserNotFound);
    }

    private static FirebaseAuthException InvalidIdToken(string message, Exception? inner = null)
    {
        return new FirebaseAuthException(ErrorCode.InvalidArgument, message, AuthErrorCode.InvalidIdToken, inner);
    }

    private static byte[] Hash(string password, byte[] salt)
    {
        return Rfc2898DeriveBytes.Pbkdf2(password, salt, 10_000, HashAlgorithmName.SHA256, 32);
    }

    private static string NewUid()
    {
        return Base64UrlEncode(RandomNumberGenerator.GetBytes(21));
    }

    private static string Base64UrlEncode(byte[] bytes)
    {
        return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }

    private static byte[] Base64UrlDecode(string text)
    {
        var base64 = text.Replace('-', '+').Replace('_', '/');
        return Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '='));
    }

    private sealed class StoredUser(string uid)
    {
        public string Uid { get; } = uid;
        public string? Email { get; set; }
        public string? PhoneNumber { get; set; }
        public string? DisplayName { get; set; }
        public string? PhotoUrl { get; set; }
        public bool EmailVerified { get; set; }
        public bool Disabled { get; set; }
        public byte[] Salt { get; set; } = [];
        public byte[]? PasswordHash { get; set; }
        public DateTime? Created { get; set; }
        public DateTime? LastSignIn { get; set; }
        public Dictionary<string, object> CustomClaims { get; set; } = new();

        public UserRecord ToRecord()
        {
            IUserInfo[] providerData = PasswordHash != null && Email != null
                ? [new ProviderUserInfo(Email, DisplayName, Email, PhoneNumber, PhotoUrl, "password")]
                : [];

            return new UserRecord(Uid, Email, PhoneNumber, DisplayName, PhotoUrl, EmailVerified, Disabled, providerData,
                new UserMetadata(Created, LastSignIn), new Dictionary<string, object>(CustomClaims));
        }
    }
}
