/*
 * Carries the inputs of a payment reminder eligibility check as a protobuf contract: tenant,
 * outlet, reservation, due time, channel and recipient. The public constructor sets all six. The
 * private parameterless constructor lets protobuf-net create an instance and fill the private
 * setters.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Communication.Reservation.V1.Notifications.Queries.PaymentReminderEligibility;

[ProtoContract]
public sealed class PaymentReminderEligibilityQuery
{
    public PaymentReminderEligibilityQuery(
        Guid tenantId,
        Guid outletId,
        Guid reservationId,
        DateTime paymentDueAt,
        NotificationChannels channel,
        string recipient)
    {
        TenantId = tenantId;
        OutletId = outletId;
        ReservationId = reservationId;
        PaymentDueAt = paymentDueAt;
        Channel = channel;
        Recipient = recipient;
    }

    // Required for Protobuf deserialization
    private PaymentReminderEligibilityQuery()
    {
    }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; }

    [ProtoMember(2)]
    public Guid OutletId { get; private set; }

    [ProtoMember(3)]
    public Guid ReservationId { get; private set; }

    /// <summary>
    /// WellKnown format writes the DateTime as a protobuf Timestamp rather than protobuf-net's own
    /// layout, so any reader must expect that type in field 4.
    /// </summary>
    [ProtoMember(4, DataFormat = DataFormat.WellKnown)]
    public DateTime PaymentDueAt { get; private set; }

    [ProtoMember(5)]
    public NotificationChannels Channel { get; private set; }

    [ProtoMember(6)]
    public string Recipient { get; private set; }
}
