/*
 * Response carrying SAF-T events and basic records as two protobuf-net lists. The parameterless
 * constructor lets the serializer create the object before it fills Events and Basics.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.AuditLogs;

namespace Weltetor.Wildcat.Shared.Communication.Archive.V1.SaftReport.V0.Queries.SaftEvents;

[ProtoContract]
public class SaftEventsQueryResponse
{
    public SaftEventsQueryResponse()
    {
    }

    public SaftEventsQueryResponse(List<SaftEvent> events, List<SaftBasic> basics)
    {
        Events = events;
        Basics = basics;
    }

    [ProtoMember(1)]
    public List<SaftEvent> Events { get; set; }

    [ProtoMember(2)]
    public List<SaftBasic> Basics { get; set; }
}
