/*
 * Carries what is needed to complete a payment on a reservation's check as a protobuf-net
 * contract. The public constructor fills every property once, and the private parameterless one
 * lets the serializer build an empty instance and then set the private setters from the wire.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.CompleteReservationPayment;

[ProtoContract]
public class CompleteReservationPaymentCommand
{
    public CompleteReservationPaymentCommand(
        Guid tenantId,
        Guid outletId,
        Guid reservationId,
        Guid checkId,
        Guid paymentId,
        string paymentProviderData,
        string idempotencyKey)
    {
        TenantId = tenantId;
        OutletId = outletId;
        ReservationId = reservationId;
        CheckId = checkId;
        PaymentId = paymentId;
        PaymentProviderData = paymentProviderData;
        IdempotencyKey = idempotencyKey;
    }

    private CompleteReservationPaymentCommand()
    {
    }

    [ProtoMember(1)] public Guid TenantId { get; private set; }
    [ProtoMember(2)] public Guid OutletId { get; private set; }
    [ProtoMember(3)] public Guid ReservationId { get; private set; }
    [ProtoMember(4)] public Guid CheckId { get; private set; }
    [ProtoMember(5)] public Guid PaymentId { get; private set; }
    /// <summary>
    /// Provider data is passed through as an opaque string; this type does not parse or check it.
    /// </summary>
    [ProtoMember(6)] public string PaymentProviderData { get; private set; }
    [ProtoMember(7)] public string IdempotencyKey { get; private set; }
}
