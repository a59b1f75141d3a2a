/*
 * Wire reply to the eligibility query, holding a single flag, CanSend, in field 1.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Reservation.V1.Notifications.Queries.PaymentReminderEligibility;

[ProtoContract]
public sealed class PaymentReminderEligibilityQueryResponse
{
    public PaymentReminderEligibilityQueryResponse(
        bool canSend)
    {
        CanSend = canSend;
    }

    // Required for Protobuf deserialization
    private PaymentReminderEligibilityQueryResponse()
    {
    }

    /// <summary>
    /// If field 1 is absent on the wire, deserialization leaves this false through the private
    /// constructor.
    /// </summary>
    [ProtoMember(1)]
    public bool CanSend { get; private set; }
}
