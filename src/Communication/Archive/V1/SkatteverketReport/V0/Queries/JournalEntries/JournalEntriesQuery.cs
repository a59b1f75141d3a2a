/*
 * Defines a protobuf-net message that carries filter and paging values for a journal entry query:
 * an outlet, client ids, a time window, type strings, and skip and take counts.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Archive.V1.SkatteverketReport.V0.Queries.JournalEntries;

[ProtoContract]
public class JournalEntriesQuery
{
    /// <summary>
    /// protobuf-net uses this parameterless constructor when deserializing, so the list properties
    /// start null and stay null if no elements arrive.
    /// </summary>
    public JournalEntriesQuery()
    {
    }

    public JournalEntriesQuery(
        Guid outletId,
        List<Guid> clientIds,
        DateTime startTime,
        DateTime endTime,
        List<string> types,
        int skip,
        int take)
    {
        OutletId = outletId;
        ClientIds = clientIds;
        StartTime = startTime;
        EndTime = endTime;
        Types = types;
        Skip = skip;
        Take = take;
    }

    [ProtoMember(1)]
    public Guid OutletId { get; set; }

    [ProtoMember(2)]
    public List<Guid> ClientIds { get; set; }

    [ProtoMember(3)]
    public DateTime StartTime { get; set; }

    [ProtoMember(4)]
    public DateTime EndTime { get; set; }

    [ProtoMember(5)]
    public List<string> Types { get; set; }
    
    [ProtoMember(6)]
    public int Skip { get; set; }

    [ProtoMember(7)]
    public int Take { get; set; }
}
