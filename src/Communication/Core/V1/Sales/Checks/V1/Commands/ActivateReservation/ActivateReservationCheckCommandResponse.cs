/*
 * Reports an activated reservation check: its id, its CheckTypes value from the shared enums, the
 * table id and the guest count. The enum is sent as its numeric value, so renumbering CheckTypes
 * changes what peers read.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.ActivateReservation;

[ProtoContract]
public class ActivateReservationCheckCommandResponse
{
    // Constructor principal
    public ActivateReservationCheckCommandResponse(
        Guid checkId,
        CheckTypes checkType,
        Guid coreTableId,
        int guestCount)
    {
        CheckId = checkId;
        CheckType = checkType;
        CoreTableId = coreTableId;
        GuestCount = guestCount;
    }

    // Constructor requerido por Protobuf-net
    private ActivateReservationCheckCommandResponse() { }

    [ProtoMember(1)]
    public Guid CheckId { get; private set; }

    [ProtoMember(2)]
    public CheckTypes CheckType { get; private set; }

    [ProtoMember(3)]
    public Guid CoreTableId { get; private set; }

    [ProtoMember(4)]
    public int GuestCount { get; private set; }
}
