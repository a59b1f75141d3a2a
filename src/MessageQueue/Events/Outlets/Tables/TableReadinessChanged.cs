/*
 * Announces a table's new readiness state within an outlet and tenant. Optional timestamps record
 * when the table began needing a reset and when it was marked ready. It also carries the id of
 * whoever marked it and an optional client id. All properties have public setters, and it reports
 * DTO version 1.0 with an empty sub-version array.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Outlets.Tables;

[ProtoContract]
public class TableReadinessChanged : BaseEvent
{
    /// <summary>
    /// No constructor carries a JSON constructor attribute, so JSON deserialisers use this
    /// parameterless constructor and the public setters.
    /// </summary>
    public TableReadinessChanged() {}

    public TableReadinessChanged(
        Guid tableId,
        Guid outletId,
        Guid tenantId,
        TableReadiness readiness,
        DateTime? needsResetSince,
        DateTime? readyMarkedAt,
        Guid? readyMarkedBy,
        Guid? clientId)
    {
        TableId = tableId;
        OutletId = outletId;
        TenantId = tenantId;
        Readiness = readiness;
        NeedsResetSince = needsResetSince;
        ReadyMarkedAt = readyMarkedAt;
        ReadyMarkedBy = readyMarkedBy;
        ClientId = clientId;
    }

    [ProtoMember(1)] public Guid TableId { get; set; }
    [ProtoMember(2)] public Guid OutletId { get; set; }
    [ProtoMember(3)] public Guid TenantId { get; set; }
    [ProtoMember(4)] public TableReadiness Readiness { get; set; }
    [ProtoMember(5)] public DateTime? NeedsResetSince { get; set; }
    [ProtoMember(6)] public DateTime? ReadyMarkedAt { get; set; }
    [ProtoMember(7)] public Guid? ReadyMarkedBy { get; set; }
    [ProtoMember(8)] public Guid? ClientId { get; set; }
    
    public override Version GetDtoVersion() => new Version(1, 0);
    protected override IEnumerable<Version> GetSubVersions() => Array.Empty<Version>();
}
