/*
 * Returns the result of a table reassignment: the check id, the table it now points to (which may
 * be null), and when the change was applied.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.ReassignReservation;

[ProtoContract]
public sealed class ReassignReservationCheckCommandResponse
{
    public ReassignReservationCheckCommandResponse(Guid checkId, Guid? tableId, DateTime appliedAt)
    {
        CheckId = checkId;
        TableId = tableId;
        AppliedAt = appliedAt;
    }

    private ReassignReservationCheckCommandResponse()
    {
    }

    [ProtoMember(1)] public Guid CheckId { get; private set; }
    [ProtoMember(2)] public Guid? TableId { get; private set; }
    [ProtoMember(3)] public DateTime AppliedAt { get; private set; }
}
