/*
 * Response to check creation, returning the new check id and a 64-bit ticket number in protobuf
 * fields 1 and 2, with public setters for deserialization.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V0.Commands.CreateFromReservation;

[ProtoContract]
public class CreateCheckFromReservationCommandResponse
{
    public CreateCheckFromReservationCommandResponse(Guid checkId, long ticketNumber)
    {
        CheckId = checkId;
        TicketNumber = ticketNumber;
    }

    private CreateCheckFromReservationCommandResponse() { }

    [ProtoMember(1)] public Guid CheckId { get; set; }
    [ProtoMember(2)] public long TicketNumber { get; set; }
}
