namespace Weltetor.Wildcat.Shared.Constants;

/// <summary>
/// Permission ids by the legacy id of their claim in <see cref="Services.Permissions.Claims" />.
/// </summary>
public static class Permissions
{
    /// <summary>
    /// The legacy permission id of <see cref="Services.Permissions.Claims.ManageIntegration" />.
    /// </summary>
    public static readonly Guid ManageIntegrationId = new("26d0d310-32b5-4445-b89e-6a75d1c8cd7c");
}
