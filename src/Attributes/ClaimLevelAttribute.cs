using Weltetor.Wildcat.Shared.Services.Permissions;

namespace Weltetor.Wildcat.Shared.Attributes;

/// <summary>
/// Indicates the claim level(s) for which a permission is applicable.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class ClaimLevelAttribute(ClaimType levels) : Attribute
{
    /// <summary>
    /// Flags value, so one attribute can name both Tenant and Outlet levels.
    /// </summary>
    public ClaimType Levels { get; } = levels;
}
