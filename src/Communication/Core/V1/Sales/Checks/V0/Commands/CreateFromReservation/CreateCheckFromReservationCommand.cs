/*
 * Protobuf message for opening a check from a reservation; the constructor copies its sixteen
 * fields one by one from its parameters. Setters are private, so values come only from the
 * constructor or from protobuf-net deserialization through the private constructor.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V0.Commands.CreateFromReservation;

[ProtoContract]
public class CreateCheckFromReservationCommand
{
    public CreateCheckFromReservationCommand(
        Guid outletId,
        Guid tenantId,
        Guid reservationId,
        Guid? coreTableId,
        string? externalTableId,
        int guestCount,
        DateTime arrivalAt,
        DateTime endsAt,
        string? guestName,
        string? guestEmail,
        string? guestPhone,
        string? note,
        List<PrepaidItem>? prepaidItems,
        decimal? depositAmount,
        Guid? checkoutId,
        string idempotencyKey)
    {
        OutletId = outletId;
        TenantId = tenantId;
        ReservationId = reservationId;
        // Both table references are optional, and the constructor requires neither, so a command
        // may carry a core table id, an external one, both or neither.
        CoreTableId = coreTableId;
        ExternalTableId = externalTableId;
        GuestCount = guestCount;
        ArrivalAt = arrivalAt;
        EndsAt = endsAt;
        GuestName = guestName;
        GuestEmail = guestEmail;
        GuestPhone = guestPhone;
        Note = note;
        // The caller's list is stored as is, not copied, so later changes to that list show in the
        // command until it is serialized.
        PrepaidItems = prepaidItems;
        DepositAmount = depositAmount;
        CheckoutId = checkoutId;
        IdempotencyKey = idempotencyKey;
    }

    // Parameterless constructor used by ProtoBuf deserialisation
    private CreateCheckFromReservationCommand() { }

    /// <summary>
    /// Each ProtoMember number identifies the field on the wire; changing or reusing a number
    /// breaks messages exchanged with peers that use the old numbering.
    /// </summary>
    [ProtoMember(1)] public Guid OutletId { get; private set; }
    [ProtoMember(2)] public Guid TenantId { get; private set; }
    [ProtoMember(3)] public Guid ReservationId { get; private set; }
    [ProtoMember(4)] public Guid? CoreTableId { get; private set; }
    [ProtoMember(5)] public string? ExternalTableId { get; private set; }
    [ProtoMember(6)] public int GuestCount { get; private set; }
    [ProtoMember(7)] public DateTime ArrivalAt { get; private set; }
    [ProtoMember(8)] public DateTime EndsAt { get; private set; }
    [ProtoMember(9)] public string? GuestName { get; private set; }
    [ProtoMember(10)] public string? GuestEmail { get; private set; }
    [ProtoMember(11)] public string? GuestPhone { get; private set; }
    [ProtoMember(12)] public string? Note { get; private set; }
    [ProtoMember(13)] public List<PrepaidItem>? PrepaidItems { get; private set; }
    [ProtoMember(14)] public decimal? DepositAmount { get; private set; }
    [ProtoMember(15)] public Guid? CheckoutId { get; private set; }
    [ProtoMember(16)] public string IdempotencyKey { get; private set; }
}
