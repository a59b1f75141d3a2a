using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.ActivateReservation;

/// <summary>
/// Command that activates the check for a reservation. ProtoMember numbers fix the wire layout and
/// must stay stable.
/// </summary>
[ProtoContract]
public class ActivateReservationCheckCommand
{
    /// <summary>
    /// Constructor para la mayoría de los casos (constructor principal).
    /// Este es el único que debes usar manualmente en todo el código.
    /// </summary>
    public ActivateReservationCheckCommand(
        Guid tenantId,
        Guid outletId,
        Guid reservationId,
        Guid checkId,
        Guid coreTableId,
        int guestCount,
        string idempotencyKey)
    {
        TenantId = tenantId;
        OutletId = outletId;
        ReservationId = reservationId;
        CheckId = checkId;
        CoreTableId = coreTableId;
        GuestCount = guestCount;
        IdempotencyKey = idempotencyKey;
    }

    /// <summary>
    /// Constructor especial para serialización Protobuf.
    /// </summary>
    private ActivateReservationCheckCommand() { }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; }

    [ProtoMember(2)]
    public Guid OutletId { get; private set; }

    [ProtoMember(3)]
    public Guid ReservationId { get; private set; }

    [ProtoMember(4)]
    public Guid CheckId { get; private set; }

    [ProtoMember(5)]
    public Guid CoreTableId { get; private set; }

    /// <summary>
    /// No range check here, so zero or negative counts reach the receiver unchanged.
    /// </summary>
    [ProtoMember(6)]
    public int GuestCount { get; private set; }

    /// <summary>
    /// Carried so the receiver can recognise a repeated send of the same activation; nothing here
    /// checks for null or empty.
    /// </summary>
    [ProtoMember(7)]
    public string IdempotencyKey { get; private set; }
}
