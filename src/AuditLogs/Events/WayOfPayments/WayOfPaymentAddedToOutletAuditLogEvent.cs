/*
 * Records that a payment method was attached to one outlet. The public constructor sets every
 * property once, for code and for both JSON serializers, while protobuf-net builds an empty
 * instance through the private constructor and fills the numbered members by tag. Every property
 * except SourceModified has a private setter, so after construction only that timestamp can be
 * reassigned. GetDtoVersion reports a fixed 1.3 tied to the type, not the payload. The tag layout
 * matches the removed-from-outlet event exactly, so the serialized bytes alone don't tell the two
 * events apart.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using MediatR;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.WayOfPayments;

/// <summary>
/// Defines a <see cref="WayOfPayment"/> was added to an <see cref="Outlet"/>
/// </summary>
[ProtoContract]
public class WayOfPaymentAddedToOutletAuditLogEvent : IWayOfPaymentAuditLogEvent, IAuditLogEvent, INotification, IMessageQueueDto, IVersionableDto
{
    /// <summary>
    /// Both attributes are present so that Newtonsoft.Json and System.Text.Json each bind this
    /// constructor. Each one matches JSON properties to parameters by name, so renaming a parameter
    /// away from its property breaks JSON reading.
    /// </summary>
    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public WayOfPaymentAddedToOutletAuditLogEvent(Guid wayOfPaymentId, Guid tenantId, Guid outletId, VoucherTracking voucherTracking,
        Guid? accountId, string paymentMethodName, string paymentMethodDisplayName, PaymentMethodTypes paymentMethodType,
        AuditLogMetadata auditLogMetadata, DateTime sourceModified)
    {
        WayOfPaymentId = wayOfPaymentId;
        TenantId = tenantId;
        OutletId = outletId;
        VoucherTracking = voucherTracking;
        AccountId = accountId;
        PaymentMethodName = paymentMethodName;
        PaymentMethodDisplayName = paymentMethodDisplayName;
        PaymentMethodType = paymentMethodType;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
    }

    // ProtoBuf requires a constructor
    private WayOfPaymentAddedToOutletAuditLogEvent()
    {
    }

    [ProtoMember(1)]
    public Guid WayOfPaymentId { get; private set; }

    [ProtoMember(2)]
    public Guid TenantId { get; private set; }

    [ProtoMember(3)]
    public Guid OutletId { get; private set; }

    [ProtoMember(4)]
    public VoucherTracking VoucherTracking { get; private set; }

    [ProtoMember(5)]
    public Guid? AccountId { get; private set; }

    [ProtoMember(6)]
    public string PaymentMethodName { get; private set; }

    [ProtoMember(7)]
    public PaymentMethodTypes PaymentMethodType { get; private set; }

    [ProtoMember(8)]
    public AuditLogMetadata AuditLogMetadata { get; private set; }

    [ProtoMember(9)]
    public DateTime SourceModified { get; set; }

    [ProtoMember(10)]
    public string PaymentMethodDisplayName { get; private set; }

    public Version GetDtoVersion()
    {
        return new Version(1, 3);
    }
}
