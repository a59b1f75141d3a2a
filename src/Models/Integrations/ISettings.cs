/*
 * Contract for an integration's settings: identity, outlet scope, merging updates, validation,
 * update permission, and the kinds of category it needs.
 */
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Models.Integrations;

public interface ISettings
{
    IntegrationTypes GetIntegrationType();
    bool CheckIsConsideredEqual(ISettings settings);
    bool CheckIsOutletLevelIntegration();
    ISettings UpdateSettings(ISettings updateFrom);
    bool ValidateNew();
    Guid GetPermissionRequiredForUpdate();
    bool ValidateSettings();
    bool RequiresAccountingCategory();
    bool RequiresSalesExportCategory();
    bool RequiresLabourImportCategory(); 
    /// <summary>
    /// A default body, so implementers report false for PMS categories unless they declare their
    /// own.
    /// </summary>
    bool RequiresPMSCategory() => false;
}
