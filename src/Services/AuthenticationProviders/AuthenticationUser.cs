/*
 * Read-only view, from outside the class, of a user account as reported by an authentication
 * provider. It holds profile fields, account state, sign-in timestamps and a list of per-provider
 * entries.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Services.AuthenticationProviders;

public class AuthenticationUser
{
    public AuthenticationUser(string providerUserId, EmailAddress email, Name displayName, bool disabled, DateTime? created, DateTime? lastSignIn, bool emailVerified, List<ProviderInfo> providerInfos)
    {
        Email = email;
        ProviderUserId = providerUserId;
        DisplayName = displayName;
        Disabled = disabled;
        Created = created;
        LastSignIn = lastSignIn;
        EmailVerified = emailVerified;
        ProviderInfos = providerInfos;
    }

    public string ProviderUserId { get; private set; }
    /// <summary>
    /// Email and DisplayName are declared nullable although the constructor takes non-nullable
    /// values. ProviderInfos keeps the caller's list by reference, so later changes to that list
    /// show here.
    /// </summary>
    public EmailAddress? Email { get; private set; }
    public Name? DisplayName { get; private set; }
    public bool Disabled { get; private set; }
    public DateTime? Created { get; private set; }
    public DateTime? LastSignIn { get; private set; }
    public bool EmailVerified { get; private set; }
    public List<ProviderInfo> ProviderInfos { get; private set; }
}
