/*
 * Records a change to how a payment method is configured on one outlet, as an audit-log event. It
 * pairs the old and new account and voucher tracking and names the payment method by name, display
 * name and type. Newtonsoft builds it through the JSON constructor and protobuf-net through the
 * private one.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.WayOfPayments;

[ProtoContract]
public class WayOfPaymentUpdatedOnOutletAuditLogEvent : IWayOfPaymentAuditLogEvent
{
    [JsonConstructor]
    public WayOfPaymentUpdatedOnOutletAuditLogEvent(
        Guid wayOfPaymentId,
        Guid tenantId,
        Guid outletId,
        Guid? oldAccountId,
        VoucherTracking oldVoucherTracking,
        Guid? newAccountId,
        VoucherTracking newVoucherTracking,
        string paymentMethodName,
        string paymentMethodDisplayName,
        PaymentMethodTypes paymentMethodType,
        AuditLogMetadata auditLogMetadata,
        DateTime sourceModified)
    {
        WayOfPaymentId = wayOfPaymentId;
        TenantId = tenantId;
        OutletId = outletId;
        // Here old values come before new, both in the constructor and in tags 4 to 7, which is
        // the reverse of TaxUpdatedOnOutletAuditLogEvent. Code that maps between the two must not
        // assume the same order.
        OldAccountId = oldAccountId;
        OldVoucherTracking = oldVoucherTracking;
        NewAccountId = newAccountId;
        NewVoucherTracking = newVoucherTracking;
        PaymentMethodName = paymentMethodName;
        PaymentMethodDisplayName = paymentMethodDisplayName;
        PaymentMethodType = paymentMethodType;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
    }

    private WayOfPaymentUpdatedOnOutletAuditLogEvent()
    {
    }

    [ProtoMember(1)]
    public Guid WayOfPaymentId { get; private set; }

    [ProtoMember(2)]
    public Guid TenantId { get; private set; }

    [ProtoMember(3)]
    public Guid OutletId { get; private set; }

    [ProtoMember(4)]
    public Guid? OldAccountId { get; private set; }

    [ProtoMember(5)]
    public VoucherTracking OldVoucherTracking { get; private set; }

    [ProtoMember(6)]
    public Guid? NewAccountId { get; private set; }

    [ProtoMember(7)]
    public VoucherTracking NewVoucherTracking { get; private set; }

    [ProtoMember(8)]
    public string PaymentMethodName { get; private set; }

    /// <summary>
    /// protobuf-net writes the enum as its underlying integer, so renumbering PaymentMethodTypes
    /// members changes how stored events read back.
    /// </summary>
    [ProtoMember(9)]
    public PaymentMethodTypes PaymentMethodType { get; private set; }

    [ProtoMember(10)]
    public AuditLogMetadata AuditLogMetadata { get; private set; }

    [ProtoMember(11)]
    public DateTime SourceModified { get; set; }

    /// <summary>
    /// Tag 12, after SourceModified, although the constructor takes the display name next to the
    /// name.
    /// </summary>
    [ProtoMember(12)]
    public string PaymentMethodDisplayName { get; private set; }

    public Version GetDtoVersion()
    {
        return new Version(1, 3);
    }
}
