namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings;

public class SurfboardSettings
{
    /// <summary>
    /// The only value this block holds; the matching status values are in SurfboardValues.
    /// </summary>
    public SurfboardSettings(
        string applicationId
    )
    {
        ApplicationId = applicationId;
    }

    public SurfboardSettings()
    {
    }

    public string ApplicationId { get; set; }
}
