/*
 * Integration settings marked obsolete, holding client and access tokens, service and outlet ids,
 * and two revenue sync modes. The constructor sets IntendedSyncRevenueType and SyncRevenueType to
 * the same value. UpdateSettings copies every field from another MewsSettings, nulls included. The
 * two modes then decide which categories the integration asks for.
 */
using System;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Models.Integrations.Settings;

[Obsolete("Mews is no longer supported")]
public class MewsSettings : ISettings
{
    public MewsSettings(string? clientToken, string? accessToken, Guid? serviceId, Guid? mewsOutletId,
        MewsSyncRevenueTypes syncRevenueType)
    {
        ClientToken = clientToken;
        AccessToken = accessToken;
        ServiceId = serviceId;
        MewsOutletId = mewsOutletId;
        IntendedSyncRevenueType = SyncRevenueType = syncRevenueType;
    }

    public MewsSettings()
    {
    }

    public string? ClientToken { get; set; }

    public string? AccessToken { get; set; }

    public Guid? ServiceId { get; set; }

    public Guid? MewsOutletId { get; set; }

    /// <summary>
    /// Still copied by UpdateSettings, though nothing in this type reads it.
    /// </summary>
    [Obsolete] public bool SyncZReports { get; set; }

    public MewsSyncRevenueTypes IntendedSyncRevenueType { get; set; }

    public MewsSyncRevenueTypes SyncRevenueType { get; set; }

    public IntegrationTypes GetIntegrationType()
    {
        return IntegrationTypes.Mews;
    }

    /// <summary>
    /// Any two MewsSettings count as equal, whatever their field values.
    /// </summary>
    public bool CheckIsConsideredEqual(ISettings? settings)
    {
        if (settings is not MewsSettings) return false;
        return true;
    }

    public bool CheckIsOutletLevelIntegration()
    {
        return true;
    }

    public ISettings UpdateSettings(ISettings? updateFrom)
    {
        // Input of another settings type, or null, leaves this instance unchanged.
        if (updateFrom is not MewsSettings mews) return this;
        ClientToken = mews.ClientToken;
        AccessToken = mews.AccessToken;
        ServiceId = mews.ServiceId;
        MewsOutletId = mews.MewsOutletId;
        IntendedSyncRevenueType = mews.IntendedSyncRevenueType;
        SyncZReports = mews.SyncZReports;
        SyncRevenueType = mews.SyncRevenueType;
        return this;
    }

    public bool ValidateNew()
    {
        return true;
    }

    public Guid GetPermissionRequiredForUpdate()
    {
        return Constants.Permissions.ManageIntegrationId;
    }

    public bool ValidateSettings()
    {
        return true;
    }

    public bool RequiresAccountingCategory()
    {
        // True when either mode is not None. Example: SyncRevenueType None with
        // IntendedSyncRevenueType Orders returns true here and also in
        // RequiresSalesExportCategory.
        return SyncRevenueType != MewsSyncRevenueTypes.None
               || IntendedSyncRevenueType != MewsSyncRevenueTypes.None;
    }

    public bool RequiresSalesExportCategory()
    {
        return SyncRevenueType == MewsSyncRevenueTypes.Orders
               || IntendedSyncRevenueType == MewsSyncRevenueTypes.Orders;
    }

    public bool RequiresLabourImportCategory()
    {
        return false;
    }

    public bool RequiresPMSCategory()
    {
        return false;
    }
}
