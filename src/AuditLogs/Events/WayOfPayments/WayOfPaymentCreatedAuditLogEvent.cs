/*
 * Records that a payment method was created, along with the outlets it covers at that moment.
 * Newtonsoft.Json builds it through the attributed constructor, and protobuf-net builds it through
 * the private one and fills members by tag. Only SourceModified stays publicly settable.
 * GetDtoVersion reports a fixed 1.4.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using MediatR;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.WayOfPayments;

/// <summary>
/// Defines a <see cref="WayOfPayment"/> was created
/// </summary>
[ProtoContract]
public class WayOfPaymentCreatedAuditLogEvent : IWayOfPaymentAuditLogEvent, IAuditLogEvent, INotification, IMessageQueueDto, IVersionableDto
{
    [JsonConstructor]
    public WayOfPaymentCreatedAuditLogEvent(Guid wayOfPaymentId, Guid tenantId, string paymentMethodName,
        string paymentMethodDisplayName, PaymentMethodTypes paymentMethodType,
        IReadOnlyCollection<Guid> outletIds,
        AuditLogMetadata auditLogMetadata, DateTime sourceModified)
    {
        WayOfPaymentId = wayOfPaymentId;
        TenantId = tenantId;
        PaymentMethodName = paymentMethodName;
        PaymentMethodDisplayName = paymentMethodDisplayName;
        PaymentMethodType = paymentMethodType;
        OutletIds = outletIds;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
    }

    // ProtoBuf requires a constructor
    private WayOfPaymentCreatedAuditLogEvent()
    {
    }

    [ProtoMember(1)]
    public Guid WayOfPaymentId { get; private set; }

    [ProtoMember(2)]
    public Guid TenantId { get; private set; }

    [ProtoMember(3)]
    public string PaymentMethodName { get; private set; }

    [ProtoMember(4)]
    public PaymentMethodTypes PaymentMethodType { get; private set; }

    [ProtoMember(5)]
    public AuditLogMetadata AuditLogMetadata { get; private set; }

    [ProtoMember(6)]
    public DateTime SourceModified { get; set; }

    /// <summary>
    /// The outlet list sits at tag 7 here, while the deleted event keeps it at tag 3, so the two
    /// payloads can't be read as each other. Changing any tag number makes data already written
    /// under the old number decode into the wrong member or be skipped.
    /// </summary>
    [ProtoMember(7)]
    public IReadOnlyCollection<Guid> OutletIds { get; private set; }

    [ProtoMember(8)]
    public string PaymentMethodDisplayName { get; private set; }

    public Version GetDtoVersion()
    {
        return new Version(1, 4);
    }
}
