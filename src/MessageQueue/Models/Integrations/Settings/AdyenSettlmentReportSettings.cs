/*
 * Holds a username, a password and a flag for syncing transaction fees. It is built either from
 * all three values or empty and then filled property by property.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings;

public class AdyenSettlmentReportSettings
{
    public AdyenSettlmentReportSettings(
        string username,
        string password,
        bool syncTransactionFeesWithIntegrations
    )
    {
        Username = username;
        Password = password;
        SyncTransactionFeesWithIntegrations = syncTransactionFeesWithIntegrations;
    }

    /// <summary>
    /// The empty constructor leaves both strings null and the flag false until they are set.
    /// </summary>
    public AdyenSettlmentReportSettings()
    {
    }

    public string Username { get; set; }
    public string Password { get; set; }
    public bool SyncTransactionFeesWithIntegrations { get; set; }
}
