namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings;

/// <summary>
/// Has only a parameterless constructor, so both values are set through properties.
/// </summary>
public class ComoSettings
{
    /// <summary>
    /// Gets or sets the API key.
    /// </summary>
    public string ApiKey { get; set; }

    /// <summary>
    /// Gets or sets the membership code.
    /// </summary>
    public string MembershipCode { get; set; }

    public ComoSettings()
    {
    }
}
