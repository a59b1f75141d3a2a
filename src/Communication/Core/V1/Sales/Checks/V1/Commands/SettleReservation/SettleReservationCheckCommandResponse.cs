/*
 * Returns the settled check's id, the settlement details as a ReservationCheckSettlement, and
 * whether the check ended up closed. Values are set once, by the constructor or by protobuf-net.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.SettleReservation;

[ProtoContract]
public class SettleReservationCheckCommandResponse
{
    public SettleReservationCheckCommandResponse(Guid checkId, ReservationCheckSettlement settlement, bool isClosed)
    {
        CheckId = checkId;
        Settlement = settlement;
        IsClosed = isClosed;
    }

    private SettleReservationCheckCommandResponse()
    {
    }

    [ProtoMember(1)] public Guid CheckId { get; private set; }
    [ProtoMember(2)] public ReservationCheckSettlement Settlement { get; private set; }
    [ProtoMember(3)] public bool IsClosed { get; private set; }
}
