/*
 * Holds one audit-log entry for a check preview: outlet, check, user and optional client
 * identifiers, the sales location, items, total, tax lines, discount, the action type and a
 * force-ticket flag. Instances come from the JSON constructor, or for protobuf reads from the
 * private constructor followed by tag-based property assignment. Only SourceModified can be
 * reassigned from outside afterwards.
 */
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;

[ProtoContract]
public class CheckPreviewPrintedAuditLogEvent : ICheckAuditLogEvent
{
    /// <summary>
    /// Newtonsoft matches JSON properties to these parameters by name, so a renamed parameter reads
    /// as its default value; nothing is validated, and lists are stored by reference.
    /// </summary>
    [JsonConstructor]
    public CheckPreviewPrintedAuditLogEvent(Guid outletId, Guid checkId, Guid tenantUserId, Guid? clientId, SalesLocationInfoWithName salesLocation, List<CheckItem> items, AuditLogMetadata auditLogMetadata, DateTime sourceModified, DateTime timestamp, Incremental incremental, CheckActionTypes checkActionType, bool forceTicket, Money totalAmount, List<MoneyWithTaxRate> taxes, Discount discount, Money discountAmount)
    {
        OutletId = outletId;
        CheckId = checkId;
        TenantUserId = tenantUserId;
        ClientId = clientId;
        SalesLocation = salesLocation;
        Items = items;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
        Timestamp = timestamp;
        Incremental = incremental;
        CheckActionType = checkActionType;
        ForceTicket = forceTicket;
        TotalAmount = totalAmount;
        Taxes = taxes;
        Discount = discount;
        DiscountAmount = discountAmount;
    }

    /// <summary>
    /// The tag number, not declaration order, keys each value in the binary payload; changing or
    /// reusing one misreads stored entries.
    /// </summary>
    [ProtoMember(1)]
    public Guid OutletId { get; private set; }
    [ProtoMember(2)]
    public Guid CheckId { get; private set; }
    [ProtoMember(3)]
    public Guid TenantUserId { get; private set; }
    [ProtoMember(4)]
    public Guid? ClientId { get; private set; }
    [ProtoMember(5)]
    public SalesLocationInfoWithName SalesLocation { get; private set; }
    [ProtoMember(6)]
    public List<CheckItem> Items { get; private set; }
    [ProtoMember(7)]
    public AuditLogMetadata AuditLogMetadata { get; private set; }
    [ProtoMember(8)]
    public DateTime SourceModified { get; set; }
    [ProtoMember(9)]
    public DateTime Timestamp { get; private set; }
    [ProtoMember(10)]
    public Incremental Incremental { get; private set; }
    [ProtoMember(11)]
    public CheckActionTypes CheckActionType { get; private set; }
    [ProtoMember(12)]
    public bool ForceTicket { get; private set; }
    [ProtoMember(13)]
    public Money TotalAmount { get; private set; }
    [ProtoMember(14)]
    public List<MoneyWithTaxRate> Taxes { get; private set; }
    [ProtoMember(15)]
    public Discount Discount { get; private set; }
    [ProtoMember(16)]
    public Money DiscountAmount { get; private set; }

    /// <summary>
    /// Leaves every property at its default for protobuf reads, so a list written empty comes back
    /// null.
    /// </summary>
    private CheckPreviewPrintedAuditLogEvent() { }


    /// <summary>
    /// Constant for the class: every instance reports 1.7.
    /// </summary>
    public Version GetDtoVersion()
    {
        return new Version(1, 7);
    }
}
