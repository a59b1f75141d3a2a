/*
 * Wraps the Firebase Admin SDK's default FirebaseAuth instance to create, read, update, disable
 * and delete users, verify ID tokens, and produce custom tokens and email links. The constructor
 * creates the process-wide default FirebaseApp on first use, and every call then goes through
 * FirebaseAuth.DefaultInstance. Firebase errors are translated at each call: a missing user
 * becomes null on reads and NotFoundException on writes, known input rejections become
 * BadRequestException with an error code, and other errors are rethrown. Users created through an
 * instance are remembered so that Reverse can delete them again, and DeleteUserAsync keeps that
 * list in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Authentication.Constants;
using Weltetor.Wildcat.Shared.Authentication.Enums;
using Weltetor.Wildcat.Shared.Authentication.Models;
using Weltetor.Wildcat.Shared.Authentication.Services.AuthenticationProviders;
using Weltetor.Wildcat.Shared.Constants;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.ValueObjects;
using FirebaseAdmin;
using FirebaseAdmin.Auth;
using Google.Apis.Auth.OAuth2;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Serilog;

namespace Weltetor.Wildcat.Shared.Authentication.Firebase;

public class FirebaseAuthenticationService : IAuthenticationProviderService
{
    private readonly ILogger _logger;
    /// <summary>
    /// Users created successfully by this instance; DeleteUserAsync removes an entry once the
    /// remote delete succeeds, and Reverse deletes whatever remains.
    /// </summary>
    private readonly List<UserRecord> _createdUserRecords;
    /// <summary>
    /// Read once at construction, so a later change to the minimum log level does not change
    /// whether verbose token logs are written.
    /// </summary>
    private readonly bool _willLogVerbose;

    public FirebaseAuthenticationService(ILogger logger, IOptions<AuthenticationOptions> authenticationOptions)
    {
        // DefaultInstance stays null until the default FirebaseApp exists. The check is repeated
        // inside a lock shared with FirebaseCustomClaimService, so two constructors racing on
        // first use create the app only once; creating a second default app throws.
        if (FirebaseAuth.DefaultInstance == null)
        {
            lock (SharedLockObjects.FirebaseCreateAppLock)
            {
                if (FirebaseAuth.DefaultInstance == null)
                {
                    // The credentials object from options is serialized back to JSON because
                    // GoogleCredential.FromJson reads a JSON string.
                    FirebaseApp.Create(new AppOptions
                    {
                        Credential = GoogleCredential.FromJson(JsonConvert.SerializeObject(authenticationOptions.Value.FirebaseCredentials))
                    });
                }
            }
        }

        _logger = logger;
        _createdUserRecords = new List<UserRecord>();
        _willLogVerbose = _logger.IsEnabled(Serilog.Events.LogEventLevel.Verbose);
    }

    public AuthenticationProviders Provider => AuthenticationProviders.Firebase;

    /// <summary>
    /// Creates the user in Firebase, records it for Reverse and returns the mapped user. A null
    /// emailVerified is sent as false, so new users are unverified unless the caller says
    /// otherwise.
    /// </summary>
    public async Task<AuthenticationUser> CreateUserAsync(PersonalName name, EmailAddress email, Password password, bool? emailVerified = default)
    {
        var userRecordArgs = new UserRecordArgs
        {
            Email = email.Email,
            DisplayName = name.ToString(),
            Password = password.Value,
            EmailVerified = emailVerified ?? false
        };

        try
        {
            var userRecord = await FirebaseAuth.DefaultInstance.CreateUserAsync(userRecordArgs);
            // Recorded only after the remote create succeeds, so a failed create leaves nothing
            // for Reverse to delete.
            _createdUserRecords.Add(userRecord);

            return UserRecordToAuthenticationUser(userRecord);
        }
        catch (Exception exception)
        {
            // Firebase reports a bad email and a weak password under the same InvalidArgument
            // code, so the message text is searched to pick the specific error code. An
            // InvalidArgument error whose message matches neither falls through to the rethrow.
            if (exception is FirebaseAuthException firebaseAuthException && firebaseAuthException.ErrorCode == ErrorCode.InvalidArgument)
            {
                if (firebaseAuthException.Message.Contains("INVALID_EMAIL", StringComparison.InvariantCultureIgnoreCase))
                    throw new BadRequestException(ErrorCodes.FirebaseUserInvalidEmail, firebaseAuthException.Message, firebaseAuthException);

                if (firebaseAuthException.Message.Contains("PASSWORD_DOES_NOT_MEET_REQUIREMENTS", StringComparison.InvariantCultureIgnoreCase))
                    throw new BadRequestException(ErrorCodes.FirebaseUserPasswordDoesNotMeetRequirements, firebaseAuthException.Message, firebaseAuthException);
            }

            // An ArgumentException with this message is mapped to the same password error code as
            // the Firebase rejection above, so callers see one error for a password that is too
            // short.
            if (exception is ArgumentException argumentException && argumentException.Message.Contains("Password must be at least", StringComparison.InvariantCultureIgnoreCase))
                throw new BadRequestException(ErrorCodes.FirebaseUserPasswordDoesNotMeetRequirements, argumentException.Message, argumentException);

            // Any other failure, including other Firebase errors, is rethrown unchanged with its
            // stack trace.
            throw;
        }
    }

    /// <summary>
    /// Returns null instead of throwing when Firebase has no user with this email; other errors
    /// propagate.
    /// </summary>
    public async Task<AuthenticationUser?> GetUserByEmailAsync(EmailAddress email)
    {
        try
        {
            var userRecord = await FirebaseAuth.DefaultInstance.GetUserByEmailAsync(email.Email);
            return UserRecordToAuthenticationUser(userRecord);
        }
        catch (Exception exception)
        {
            if (exception is FirebaseAuthException firebaseAuthException)
            {
                if (firebaseAuthException.AuthErrorCode == AuthErrorCode.UserNotFound)
                    return null;
            }

            throw;
        }
    }

    /// <summary>
    /// Works like GetUserByEmailAsync but looks the user up by Firebase uid.
    /// </summary>
    public async Task<AuthenticationUser?> GetUserByProviderUserIdAsync(string providerUserId)
    {
        try
        {
            var userRecord = await FirebaseAuth.DefaultInstance.GetUserAsync(providerUserId);
            return UserRecordToAuthenticationUser(userRecord);
        }
        catch (Exception exception)
        {
            if (exception is FirebaseAuthException firebaseAuthException)
            {
                if (firebaseAuthException.AuthErrorCode == AuthErrorCode.UserNotFound)
                    return null;
            }

            throw;
        }
    }

    /// <summary>
    /// A null emailVerified is not sent, so the current value of the flag is kept.
    /// </summary>
    public async Task UpdateUserAsync(string providerUserId, EmailAddress email, PersonalName name, bool? emailVerified = default)
    {
        // Email and display name are always sent, so they overwrite the stored values; a caller
        // changing only one of them must pass the current value of the other.
        var userRecordArgs = new UserRecordArgs
        {
            Uid = providerUserId,
            Email = email.Email,
            DisplayName = name.ToString(),
            EmailVerified = emailVerified
        };

        try
        {
            await FirebaseAuth.DefaultInstance.UpdateUserAsync(userRecordArgs);
        }
        catch (Exception exception)
        {
            if (exception is FirebaseAuthException firebaseAuthException)
            {
                // A missing uid becomes NotFoundException, the same mapping used by the password,
                // disable and delete methods.
                if (firebaseAuthException.AuthErrorCode == AuthErrorCode.UserNotFound)
                    throw new NotFoundException(firebaseAuthException.Message);
            }

            throw;
        }
    }

    public async Task UpdateUserPasswordAsync(string providerUserId, Password password)
    {
        // Only the uid and password are set, so the email, name and verification flag stay as they
        // are.
        var userRecordArgs = new UserRecordArgs
        {
            Uid = providerUserId,
            Password = password.Value
        };

        try
        {
            await FirebaseAuth.DefaultInstance.UpdateUserAsync(userRecordArgs);
        }
        catch (Exception exception)
        {
            if (exception is FirebaseAuthException firebaseAuthException)
            {
                if (firebaseAuthException.AuthErrorCode == AuthErrorCode.UserNotFound)
                    throw new NotFoundException(firebaseAuthException.Message);
            }

            throw;
        }
    }

    public async Task DeleteUserAsync(string providerUserId)
    {
        try
        {
            // The tracked record is removed only after Firebase confirms the delete; if the call
            // throws, the entry stays in the list.
            await FirebaseAuth.DefaultInstance.DeleteUserAsync(providerUserId);

            // Users not created by this instance have no entry, so nothing is removed for them.
            var userRecord = _createdUserRecords.FirstOrDefault(i => i.Uid == providerUserId);
            if (userRecord != null)
                _createdUserRecords.Remove(userRecord);
        }
        catch (Exception exception)
        {
            if (exception is FirebaseAuthException firebaseAuthException)
            {
                if (firebaseAuthException.AuthErrorCode == AuthErrorCode.UserNotFound)
                    throw new NotFoundException(firebaseAuthException.Message);
            }

            throw;
        }
    }

    /// <summary>
    /// Sets the Firebase disabled flag: true blocks the user from signing in and false lifts the
    /// block. Nothing else on the record changes.
    /// </summary>
    public async Task DisableUserAsync(string providerUserId, bool disabled)
    {
        var userRecordArgs = new UserRecordArgs
        {
            Uid = providerUserId,
            Disabled = disabled
        };

        try
        {
            await FirebaseAuth.DefaultInstance.UpdateUserAsync(userRecordArgs);
        }
        catch (Exception exception)
        {
            if (exception is FirebaseAuthException firebaseAuthException)
            {
                if (firebaseAuthException.AuthErrorCode == AuthErrorCode.UserNotFound)
                    throw new NotFoundException(firebaseAuthException.Message);
            }

            throw;
        }
    }

    public async Task<DecodedToken?> DecodeTokenAsync(string token, CancellationToken cancellationToken)
    {
        // Checked before calling Firebase, so a null token fails as a caller error instead of
        // being treated as an invalid token and returning null.
        if (token == null)
            throw new ArgumentNullException(nameof(token));

        FirebaseToken firebaseToken;

        try
        {
            // Verifies the token's signature, issuer, audience and expiry against the configured
            // project.
            firebaseToken = await FirebaseAuth.DefaultInstance.VerifyIdTokenAsync(token, cancellationToken);
        }
        catch (FirebaseAuthException exception)
        {
            // An expired or otherwise rejected token is an expected outcome, so it returns null
            // and is logged only when verbose logging is on.
            if (_willLogVerbose)
                _logger.Verbose(exception, "Firebase authorization exception");

            return null;
        }
        catch (Exception exception) when (exception is FormatException or JsonException or NullReferenceException)
        {
            // Input the verifier fails to parse also returns null, but it is always logged as a
            // warning. Exceptions of any other type propagate.
            _logger.Warning(exception, "Bearer token is malformed and could not be decoded");
            return null;
        }

        // Only the uid, issuer and timestamps are logged, not the claims.
        if (_willLogVerbose)
            _logger.Verbose("Token successfully decoded: {@FirebaseToken}", new
                {
                    firebaseToken.Uid,
                    firebaseToken.Issuer,
                    firebaseToken.ExpirationTimeSeconds,
                    firebaseToken.IssuedAtTimeSeconds
                }
            );

        // Copied into a Dictionary, the type GetSignInProvider takes; the same dictionary is then
        // handed to DecodedToken.
        var claims = new Dictionary<string, object>();

        foreach (var (key, value) in firebaseToken.Claims)
        {
            claims.Add(key, value);
        }

        // ExpirationTimeSeconds counts seconds since the Unix epoch, so the TimeSpan is the expiry
        // measured from the epoch, not the time left. For example, an exp of 86400 becomes one
        // day.
        return new DecodedToken(firebaseToken.Uid, AuthenticationProviders.Firebase, TimeSpan.FromSeconds(firebaseToken.ExpirationTimeSeconds),
            GetSignInProvider(claims), claims);
    }

    public async Task<string> CreateCustomTokenAsync(string uuid)
    {
        // A null uid is rejected before Firebase is called.
        if (uuid == null)
            throw new ArgumentNullException(nameof(uuid));

        try
        {
            return await FirebaseAuth.DefaultInstance.CreateCustomTokenAsync(uuid);
        }
        catch (Exception exception)
        {
            // Firebase errors are logged only at verbose level and argument errors at error level;
            // every exception is then rethrown to the caller.
            if (exception is FirebaseAuthException && _willLogVerbose)
                _logger.Verbose(exception, "Firebase authorization exception");

            if (exception is ArgumentException)
                _logger.Error(exception, "Firebase argument exception");

            throw exception;
        }
    }

    public async Task Reverse()
    {
        // Iterates over a copy because DeleteUserAsync removes each record from
        // _createdUserRecords, and changing the list during the foreach would throw. A failed
        // delete stops the loop and leaves the remaining users in place.
        var createdUserRecord = _createdUserRecords.ToList();
        foreach (var record in createdUserRecord)
        {
            if (_logger.IsEnabled(Serilog.Events.LogEventLevel.Debug))
                _logger.Debug("Reversing creation of firebase user {Uid} {Email}", record.Uid, record.Email);

            await DeleteUserAsync(record.Uid);
        }
    }

    /// <summary>
    /// Returns the password reset link that Firebase generates for the email; errors propagate
    /// unmapped.
    /// </summary>
    public async Task<string?> PasswordReset(EmailAddress email)
    {
        return await FirebaseAuth.DefaultInstance.GeneratePasswordResetLinkAsync(email.Email);
    }

    public async Task<string> GenerateEmailVerificationLink(EmailAddress email)
    {
        try
        {
            return await FirebaseAuth.DefaultInstance.GenerateEmailVerificationLinkAsync(email.Email);
        }
        catch (FirebaseAuthException authException) when (authException.ErrorCode == ErrorCode.InvalidArgument)
        {
            // An InvalidArgument error is logged as a warning and becomes a BadRequestException
            // that carries only the message, without an error code.
            _logger.Warning(authException.Message);
            throw new BadRequestException(authException.Message);
        }
    }

    private AuthenticationUser UserRecordToAuthenticationUser(UserRecord userRecord)
    {
        // Each linked sign-in provider on the record becomes a ProviderInfo, in the record's
        // order.
        var providerDetails = new List<ProviderInfo>();

        foreach (var details in userRecord.ProviderData)
            providerDetails.Add(new ProviderInfo(details.Uid, details.DisplayName, details.Email, details.PhoneNumber, details.PhotoUrl, details.ProviderId));

        // A null, empty or whitespace display name maps to a null Name; the creation and last
        // sign-in times come from the user metadata.
        return new AuthenticationUser(
            userRecord.Uid,
            new EmailAddress(userRecord.Email),
            !userRecord.DisplayName.IsNullEmptyOrWhiteSpace() ? new Name(userRecord.DisplayName) : null,
            userRecord.Disabled,
            userRecord.UserMetaData.CreationTimestamp,
            userRecord.UserMetaData.LastSignInTimestamp,
            userRecord.EmailVerified,
            providerDetails);
    }

    private string GetSignInProvider(Dictionary<string, object> claims)
    {
        // Firebase ID tokens carry a firebase claim whose sign_in_provider names how the user
        // signed in, for example password or google.com. A missing claim, or a value that is not a
        // JObject, yields an empty string.
        if (!claims.ContainsKey("firebase"))
            return string.Empty;

        claims.TryGetValue("firebase", out var firebase);
        // The value is read only when it is a Newtonsoft JObject; a JObject without
        // sign_in_provider gives null rather than an empty string.
        return firebase is not Newtonsoft.Json.Linq.JObject jObject ? string.Empty : jObject.GetValue("sign_in_provider")?.ToString();
    }
}
