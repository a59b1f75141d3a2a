/*
 * Holds an account as an authentication provider reports it: provider user id, email, display
 * name, disabled and verified flags, optional creation and last sign-in times, and per-provider
 * details. Each property has a private setter and is set only by the constructor.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Authentication.Models;

public class AuthenticationUser
{
    public AuthenticationUser(string providerUserId, EmailAddress email, Weltetor.Wildcat.Shared.ValueObjects.Name displayName, bool disabled, DateTime? created, DateTime? lastSignIn, bool emailVerified, List<ProviderInfo> providerInfos)
    {
        ProviderUserId = providerUserId;
        Email = email;
        DisplayName = displayName;
        Disabled = disabled;
        Created = created;
        LastSignIn = lastSignIn;
        EmailVerified = emailVerified;
        // The list is stored as passed, so the caller and this object share one list.
        ProviderInfos = providerInfos;
    }

    public string ProviderUserId { get; private set; }

    public EmailAddress Email { get; private set; }

    public Name DisplayName { get; private set; }
    
    public bool Disabled { get; private set; }
    public DateTime? Created { get; private set; }
    public DateTime? LastSignIn { get; private set; }

    public bool EmailVerified { get; private set; }
    
    public List<ProviderInfo> ProviderInfos { get; private set; }
}
