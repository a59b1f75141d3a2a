/*
 * Request message for SAF-T events, holding an outlet and a start and end time. protobuf-net
 * serializes it under field numbers 1 to 3, and the empty constructor serves deserialization.
 */
using MediatR;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Archive.V1.SaftReport.V0.Queries.SaftEvents;

[ProtoContract]
public class SaftEventsQuery
{
    public SaftEventsQuery()
    {
    }

    public SaftEventsQuery(Guid outletId, DateTime startTime, DateTime endTime)
    {
        OutletId = outletId;
        StartTime = startTime;
        EndTime = endTime;
    }

    [ProtoMember(1)]
    public Guid OutletId { get; set; }
    
    [ProtoMember(2)]
    public DateTime StartTime { get; set; }
    
    [ProtoMember(3)]
    public DateTime EndTime { get; set; }
}
