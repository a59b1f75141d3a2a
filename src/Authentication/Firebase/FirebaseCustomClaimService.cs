/*
 * Grants and removes the three role claims defined in Claims on Firebase users. Each method loads
 * the user record and returns early when nothing would change. Otherwise it builds a fresh claim
 * dictionary holding the requested claim plus copies of the other known claims the user already
 * has, and writes it with SetCustomUserClaimsAsync, which replaces the user's whole custom claim
 * set. Removing the customer claim from a user left with no other known claim deletes the user
 * through the injected IAuthenticationProviderService instead. The constructor shares the
 * default-app creation and its lock with FirebaseAuthenticationService.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Authentication.Constants;
using Weltetor.Wildcat.Shared.Authentication.Services.AuthenticationProviders;
using Weltetor.Wildcat.Shared.Constants;
using Weltetor.Wildcat.Shared.Exceptions;
using FirebaseAdmin;
using FirebaseAdmin.Auth;
using Google.Apis.Auth.OAuth2;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Serilog;
using Serilog.Events;

namespace Weltetor.Wildcat.Shared.Authentication.Firebase;

public class FirebaseCustomClaimService : IProviderCustomClaimService
{
    private readonly ILogger _logger;
    private readonly IAuthenticationProviderService _authenticationProviderService;
    /// <summary>
    /// Read once at construction, so later changes to the log level are not seen.
    /// </summary>
    private readonly bool _willLogDebug;

    public FirebaseCustomClaimService(ILogger logger, IOptions<AuthenticationOptions> authenticationOptions, IAuthenticationProviderService authenticationProviderService)
    {
        // Uses the same double-checked creation of the default FirebaseApp as
        // FirebaseAuthenticationService, under the same shared lock, so whichever service is
        // constructed first creates it.
        if (FirebaseAuth.DefaultInstance == null)
        {
            lock (SharedLockObjects.FirebaseCreateAppLock)
            {
                if (FirebaseAuth.DefaultInstance == null)
                {
                    FirebaseApp.Create(new AppOptions
                    {
                        Credential = GoogleCredential.FromJson(JsonConvert.SerializeObject(authenticationOptions.Value.FirebaseCredentials))
                    });
                }
            }
        }

        _logger = logger;
        _authenticationProviderService = authenticationProviderService;
        _willLogDebug = _logger.IsEnabled(LogEventLevel.Debug);
    }

    /// <summary>
    /// Adds the TenantUser claim, keyed "admin". For example, a user holding appuser and superadmin
    /// ends with admin, appuser and superadmin, all true. A user who already holds admin is left
    /// untouched and nothing is written.
    /// </summary>
    public async Task AddTenantUserClaim(string uid)
    {
        try
        {
            var userRecord = await FirebaseAuth.DefaultInstance.GetUserAsync(uid);

            // Look for Claims
            if (userRecord.CustomClaims.ContainsKey(Claims.TenantUser))
                return;

            if (_willLogDebug)
                _logger.Debug("Adding {Claim} claim to user with uid: {FirebaseUid}.", Claims.TenantUser, uid);

            // Only the three claims in Claims are carried over, each written as true; any other
            // custom claim on the user is not copied into the new set.
            var claims = new Dictionary<string, object>
            {
                { Claims.TenantUser, true }
            };

            // Preserve existing claims
            CheckAppUser(userRecord, claims);
            CheckSuperAdmin(userRecord, claims);

            if (_willLogDebug)
                _logger.Debug("Added {Claim} claim to user with uid: {FirebaseUid}.", Claims.TenantUser, uid);

            await FirebaseAuth.DefaultInstance.SetCustomUserClaimsAsync(uid, claims);
        }
        catch (FirebaseAuthException firebaseAuthException)
        {
            // A missing user is logged as a warning and other Firebase failures as errors.
            // Exceptions that are not FirebaseAuthException skip this block and propagate
            // unlogged.
            _logger.Write(firebaseAuthException.AuthErrorCode == AuthErrorCode.UserNotFound ? LogEventLevel.Warning : LogEventLevel.Error,
                firebaseAuthException,
                "Failed to add {Claim} claim to user with uid {FirebaseUid}. AuthErrorCode: {AuthErrorCode}. ErrorCode: {ErrorCode}",
                Claims.TenantUser, uid, firebaseAuthException.AuthErrorCode, firebaseAuthException.ErrorCode);

            // A missing uid is surfaced as NotFoundException<UserRecord>; any other Firebase error
            // is rethrown.
            if (firebaseAuthException.AuthErrorCode == AuthErrorCode.UserNotFound)
                throw new NotFoundException<UserRecord>();

            throw;
        }
    }

    /// <summary>
    /// Adds the Customer claim, keyed "appuser", and keeps admin and superadmin if the user has
    /// them.
    /// </summary>
    public async Task AddCustomerClaim(string uid)
    {
        try
        {
            var userRecord = await FirebaseAuth.DefaultInstance.GetUserAsync(uid);

            // Look for Claims
            if (userRecord.CustomClaims.ContainsKey(Claims.Customer))
                return;

            if (_willLogDebug)
                _logger.Debug("Adding {Claim} claim to user with uid: {FirebaseUid}.", Claims.Customer, uid);

            var claims = new Dictionary<string, object>
            {
                { Claims.Customer, true }
            };

            // Preserve existing claims
            CheckAdmin(userRecord, claims);
            CheckSuperAdmin(userRecord, claims);

            if (_willLogDebug)
                _logger.Debug("Added {Claim} claim to user with uid {FirebaseUid}.", Claims.Customer, uid);

            await FirebaseAuth.DefaultInstance.SetCustomUserClaimsAsync(uid, claims);
        }
        catch (FirebaseAuthException firebaseAuthException)
        {
            _logger.Write(firebaseAuthException.AuthErrorCode == AuthErrorCode.UserNotFound ? LogEventLevel.Warning : LogEventLevel.Error,
                firebaseAuthException, "Failed to add {Claim} claim to user with uid {FirebaseUid}. AuthErrorCode: {AuthErrorCode}. ErrorCode: {ErrorCode}",
                Claims.Customer, uid, firebaseAuthException.AuthErrorCode, firebaseAuthException.ErrorCode);

            if (firebaseAuthException.AuthErrorCode == AuthErrorCode.UserNotFound)
                throw new NotFoundException<UserRecord>();

            throw;
        }
    }

    /// <summary>
    /// Example: a user with {appuser, admin} is rewritten as {admin}. A user with appuser alone
    /// would be left with an empty set, so the user is deleted instead. A user without appuser is
    /// left unchanged.
    /// </summary>
    public async Task DeleteCustomerClaim(string uid)
    {
        try
        {
            var userRecord = await FirebaseAuth.DefaultInstance.GetUserAsync(uid);

            // Look for appuser custom claim
            if (!userRecord.CustomClaims.ContainsKey(Claims.Customer))
                return;

            var claims = new Dictionary<string, object>();

            // Preserve other claims
            CheckAdmin(userRecord, claims);
            CheckSuperAdmin(userRecord, claims);

            // A count of zero means appuser was the only known claim on the user, so the account
            // itself is removed through the injected provider service. That service's exceptions
            // are caught here only if they are FirebaseAuthException.
            if (claims.Count > 0)
            {
                if (_willLogDebug)
                    _logger.Debug($"Removed {Claims.Customer} claim from user with uid {uid}.");

                await FirebaseAuth.DefaultInstance.SetCustomUserClaimsAsync(uid, claims);
            }
            else
                await _authenticationProviderService.DeleteUserAsync(uid);

        }
        catch (FirebaseAuthException firebaseAuthException)
        {
            _logger.Write(firebaseAuthException.AuthErrorCode == AuthErrorCode.UserNotFound ? LogEventLevel.Warning : LogEventLevel.Error,
                firebaseAuthException, "Failed to delete {Claim} claim from user with uid {FirebaseUid}. AuthErrorCode: {AuthErrorCode}. ErrorCode: {ErrorCode}",
                Claims.Customer, uid, firebaseAuthException.AuthErrorCode, firebaseAuthException.ErrorCode);

            // A missing user is reported here with a plain NotFoundException message, unlike the
            // NotFoundException<UserRecord> that the add methods throw.
            if (firebaseAuthException.AuthErrorCode == AuthErrorCode.UserNotFound)
                throw new NotFoundException("User not found in firebase.");

            throw;
        }
    }

    /// <summary>
    /// Adds the Admin claim, keyed "superadmin", and keeps appuser and admin if the user has them.
    /// For example, {admin} becomes {superadmin, admin}.
    /// </summary>
    public async Task AddAdminClaim(string uid)
    {
        try
        {
            var userRecord = await FirebaseAuth.DefaultInstance.GetUserAsync(uid);

            // Make sure the user record does not have the claim already
            if (userRecord.CustomClaims.ContainsKey(Claims.Admin))
                return;

            if (_willLogDebug)
                _logger.Debug("Adding {Claim} claim to user with uid: {FirebaseUid}.", Claims.Admin, uid);

            var claims = new Dictionary<string, object>
            {
                { Claims.Admin, true }
            };

            // Preserve existing claims
            CheckAppUser(userRecord, claims);
            CheckAdmin(userRecord, claims);

            if (_willLogDebug)
                _logger.Debug("Added {Claim} claim to user with uid {FirebaseUid}.", Claims.Admin, uid);

            await FirebaseAuth.DefaultInstance.SetCustomUserClaimsAsync(uid, claims);
        }
        catch (FirebaseAuthException firebaseAuthException)
        {
            _logger.Write(firebaseAuthException.AuthErrorCode == AuthErrorCode.UserNotFound ? LogEventLevel.Warning : LogEventLevel.Error,
                firebaseAuthException, "Failed to add {Claim} claim to user with uid {FirebaseUid}. AuthErrorCode: {AuthErrorCode}. ErrorCode: {ErrorCode}",
                Claims.Admin, uid, firebaseAuthException.AuthErrorCode, firebaseAuthException.ErrorCode);

            if (firebaseAuthException.AuthErrorCode == AuthErrorCode.UserNotFound)
                throw new NotFoundException<UserRecord>();

            throw;
        }
    }

    /// <summary>
    /// Copies the Customer claim into claims when the user has it. Dictionary.Add throws on a
    /// duplicate key, so claims must not already hold that key. Each caller pairs these helpers
    /// only with claims other than the one it adds, so no key is added twice.
    /// </summary>
    private static void CheckAppUser(UserRecord userRecord, Dictionary<string, object> claims)
    {
        if (userRecord.CustomClaims.ContainsKey(Claims.Customer))
            claims.Add(Claims.Customer, true);
    }

    /// <summary>
    /// Copies the TenantUser claim, whose key is "admin".
    /// </summary>
    private static void CheckAdmin(UserRecord userRecord, Dictionary<string, object> claims)
    {
        if (userRecord.CustomClaims.ContainsKey(Claims.TenantUser))
            claims.Add(Claims.TenantUser, true);
    }

    /// <summary>
    /// Copies the Admin claim, whose key is "superadmin".
    /// </summary>
    private static void CheckSuperAdmin(UserRecord userRecord, Dictionary<string, object> claims)
    {
        if (userRecord.CustomClaims.ContainsKey(Claims.Admin))
            claims.Add(Claims.Admin, true);
    }
}
