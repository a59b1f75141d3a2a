/*
 * Stores client and access tokens, optional service and outlet ids and two revenue sync modes. The
 * Obsolete attribute makes the compiler warn wherever the type is referenced.
 */
using System;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Integrations.Settings;

[Obsolete("Mews is no longer supported")]
public class MewsSettings
{
    public MewsSettings(
        string clientToken,
        string accessToken,
        Guid? serviceId,
        Guid? mewsOutletId,
        Enums.MewsSyncRevenueTypes intendedSyncRevenueType,
        Enums.MewsSyncRevenueTypes syncRevenueType
    )
    {
        ClientToken = clientToken;
        AccessToken = accessToken;
        ServiceId = serviceId;
        MewsOutletId = mewsOutletId;
        IntendedSyncRevenueType = intendedSyncRevenueType;
        SyncRevenueType = syncRevenueType;
    }

    public MewsSettings()
    {
    }

    public string ClientToken { get; set; }
    public string AccessToken { get; set; }
    public Guid? ServiceId { get; set; }
    public Guid? MewsOutletId { get; set; }
    /// <summary>
    /// This property and IntendedSyncRevenueType share one enum type. The constructor takes them as
    /// separate arguments, so the two can hold different values.
    /// </summary>
    public Enums.MewsSyncRevenueTypes IntendedSyncRevenueType { get; set; }
    public Enums.MewsSyncRevenueTypes SyncRevenueType { get; set; }
}
