/*
 * Snapshots a deleted payment method's names, type and outlet list together with tenant and audit
 * metadata. Newtonsoft.Json fills it through the attributed constructor, and protobuf-net through
 * the private constructor and the private setters by tag. Only SourceModified can be reassigned
 * afterwards.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using MediatR;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.WayOfPayments;

/// <summary>
/// Defines a <see cref="WayOfPayment"/> was deleted
/// </summary>
[ProtoContract]
public class WayOfPaymentDeletedAuditLogEvent : IWayOfPaymentAuditLogEvent, IAuditLogEvent, INotification, IMessageQueueDto, IVersionableDto
{
    [JsonConstructor]
    public WayOfPaymentDeletedAuditLogEvent(Guid wayOfPaymentId, Guid tenantId, IReadOnlyCollection<Guid> outletIds,
        string paymentMethodName, string paymentMethodDisplayName, PaymentMethodTypes paymentMethodType,
        AuditLogMetadata auditLogMetadata, DateTime sourceModified)
    {
        WayOfPaymentId = wayOfPaymentId;
        TenantId = tenantId;
        OutletIds = outletIds;
        PaymentMethodName = paymentMethodName;
        PaymentMethodDisplayName = paymentMethodDisplayName;
        PaymentMethodType = paymentMethodType;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
    }

    // ProtoBuf requires a constructor
    private WayOfPaymentDeletedAuditLogEvent()
    {
    }

    [ProtoMember(1)]
    public Guid WayOfPaymentId { get; private set; }

    [ProtoMember(2)]
    public Guid TenantId { get; private set; }

    /// <summary>
    /// Each class numbers its tags independently, so tag 3 holds the outlets here and the outlet id
    /// in the outlet events. A tag, once used, must keep its meaning for stored messages to decode.
    /// </summary>
    [ProtoMember(3)]
    public IReadOnlyCollection<Guid> OutletIds { get; private set; }

    [ProtoMember(4)]
    public string PaymentMethodName { get; private set; }

    [ProtoMember(5)]
    public PaymentMethodTypes PaymentMethodType { get; private set; }

    [ProtoMember(6)]
    public AuditLogMetadata AuditLogMetadata { get; private set; }

    [ProtoMember(7)]
    public DateTime SourceModified { get; set; }

    [ProtoMember(8)]
    public string PaymentMethodDisplayName { get; private set; }

    /// <summary>
    /// This is a constant: two instances with different contents both report 1.3, and as a method
    /// it is not part of either serialized form.
    /// </summary>
    public Version GetDtoVersion()
    {
        return new Version(1, 3);
    }
}
