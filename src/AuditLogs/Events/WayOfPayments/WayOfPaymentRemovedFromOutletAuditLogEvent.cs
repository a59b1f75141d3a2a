/*
 * Records that a payment method was detached from one outlet, with the same members and tag
 * numbers as the added-to-outlet event. Newtonsoft.Json builds it through the attributed
 * constructor, and protobuf-net through the private constructor plus the private setters.
 * SourceModified is the only member left publicly settable. GetDtoVersion returns a fixed 1.3.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using MediatR;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.WayOfPayments;

/// <summary>
/// Defines a <see cref="WayOfPayment"/> was removed from an <see cref="Outlet"/>
/// </summary>
[ProtoContract]
public class WayOfPaymentRemovedFromOutletAuditLogEvent : IWayOfPaymentAuditLogEvent, IAuditLogEvent, INotification, IMessageQueueDto, IVersionableDto
{
    /// <summary>
    /// Newtonsoft.Json matches JSON property names to these parameters regardless of case. It does
    /// not write to private setters by default, so this constructor is the only way JSON values
    /// reach those properties.
    /// </summary>
    [JsonConstructor]
    public WayOfPaymentRemovedFromOutletAuditLogEvent(Guid wayOfPaymentId, Guid tenantId, Guid outletId, VoucherTracking voucherTracking,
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
    private WayOfPaymentRemovedFromOutletAuditLogEvent()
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

    /// <summary>
    /// Under protobuf-net a null AccountId is written as no field at all and reads back as null.
    /// </summary>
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
