namespace Weltetor.Wildcat.Shared.Extensions.Deprecation;

/// <summary>
/// Options which customize the behavior of the deprecated endpoints page.
/// </summary>
public class DeprecatedEndpointsPageOptions
{
    /// <summary>
    /// Optional route prefix to apply to the deprecated endpoints page route when requested privately.
    /// </summary>
    /// <remarks>
    /// The route prefix may not contain leading or trailing slashes.
    /// </remarks>
    public string PrivateRoutePrefix { get; set; } = string.Empty;

    /// <summary>
    /// Optional route prefix to apply to the deprecated endpoints page route when requested publicly.
    /// </summary>
    /// <remarks>
    /// The route prefix may not contain leading or trailing slashes.
    /// </remarks>
    public string PublicRoutePrefix { get; set; } = string.Empty;
}
