/*
 * Holds the username, password and fee-sync flag for the AdyenSettlementReport integration and
 * answers the ISettings contract for it. The integration is outlet-level and needs the
 * manage-integration permission to update. It passes both validations unconditionally and requires
 * no category of any kind. An existing instance is refreshed in place through UpdateSettings.
 */
using Weltetor.Wildcat.Shared.Constants;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Models.Integrations.Settings;

public class AdyenSettlementReportSettings: ISettings
{
    public AdyenSettlementReportSettings(string username, string password, bool syncTransactionFeesWithIntegrations)
    {
        Username = username;
        Password = password;
        SyncTransactionFeesWithIntegrations = syncTransactionFeesWithIntegrations;
    }

    public AdyenSettlementReportSettings()
    {
    }

    public string Username { get; set; }
    public string Password { get; set; }
    public bool SyncTransactionFeesWithIntegrations { get; set; }

    public bool CheckIsConsideredEqual(ISettings settings)
    {
        // Any two instances of this type are treated as equal, whatever their credentials.
        return settings is AdyenSettlementReportSettings;
    }

    public bool CheckIsOutletLevelIntegration()
    {
        return true;
    }

    public IntegrationTypes GetIntegrationType()
    {
        return IntegrationTypes.AdyenSettlementReport;
    }

    public Guid GetPermissionRequiredForUpdate()
    {
        return Weltetor.Wildcat.Shared.Constants.Permissions.ManageIntegrationId;
    }

    /// <summary>
    /// Copies all three values from another instance of this type and returns this same instance.
    /// Any other type leaves this unchanged, and this is still returned, so the result is never
    /// null.
    /// </summary>
    public ISettings UpdateSettings(ISettings updateFrom)
    {
        if (updateFrom is not AdyenSettlementReportSettings settings)
        {
            return this;
        }

        Username = settings.Username;
        Password = settings.Password;
        SyncTransactionFeesWithIntegrations = settings.SyncTransactionFeesWithIntegrations;
        return this;
    }

    public bool ValidateNew() => true;
    public bool ValidateSettings() => true;
    public bool RequiresAccountingCategory() => false;
    public bool RequiresSalesExportCategory() => false;
    public bool RequiresLabourImportCategory() => false;
    public bool RequiresPMSCategory() => false;
}
