/*
 * Read-only view of a decoded token. ExpiresIn is a remaining duration as a TimeSpan, not an
 * absolute time, and Claims is a read-only map keyed by claim name.
 */
using Weltetor.Wildcat.Shared.Authentication.Enums;
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.Authentication.Models;

public interface IDecodedToken
{
    IReadOnlyDictionary<string, object> Claims { get; }
    TimeSpan ExpiresIn { get; }
    AuthenticationProviders Provider { get; }
    string ProviderUserId { get; }
    string SignInProvider { get; }
}
