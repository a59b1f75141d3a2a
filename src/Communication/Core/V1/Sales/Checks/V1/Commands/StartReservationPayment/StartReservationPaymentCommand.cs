/*
 * Carries a request to begin paying for one reservation's check, addressed by tenant, outlet,
 * reservation and check ids, with provider data and an idempotency key passed through as strings.
 * protobuf-net writes and reads it by the member tags below.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.StartReservationPayment;

[ProtoContract]
public class StartReservationPaymentCommand
{
    /// <summary>
    /// PaymentDeadline defaults to null when a caller omits it. protobuf-net writes nothing for a
    /// null, so the receiver also reads null.
    /// </summary>
    public StartReservationPaymentCommand(Guid tenantId, Guid outletId, Guid reservationId, Guid checkId, string paymentProviderData, string idempotencyKey,
        DateTime? paymentDeadline = null)
    {
        TenantId = tenantId;
        OutletId = outletId;
        ReservationId = reservationId;
        CheckId = checkId;
        PaymentProviderData = paymentProviderData;
        IdempotencyKey = idempotencyKey;
        PaymentDeadline = paymentDeadline;
    }

    /// <summary>
    /// protobuf-net uses this constructor to create the object before it fills the private setters
    /// from the message.
    /// </summary>
    private StartReservationPaymentCommand()
    {
    }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; }

    [ProtoMember(2)]
    public Guid OutletId { get; private set; }

    [ProtoMember(3)]
    public Guid ReservationId { get; private set; }

    [ProtoMember(4)]
    public Guid CheckId { get; private set; }

    [ProtoMember(5)]
    public string PaymentProviderData { get; private set; }

    [ProtoMember(6)]
    public string IdempotencyKey { get; private set; }

    [ProtoMember(7)]
    public DateTime? PaymentDeadline { get; private set; }
}
