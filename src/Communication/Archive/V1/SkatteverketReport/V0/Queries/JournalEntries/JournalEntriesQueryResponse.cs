/*
 * Defines a protobuf-net message that returns a list of JournalEntry items with a separate integer
 * count, which the constructor stores as given without comparing it to the list length.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Archive.V1.SkatteverketReport.V0.Queries.JournalEntries;

[ProtoContract]
public class JournalEntriesQueryResponse
{
    public JournalEntriesQueryResponse()
    {
    }

    public JournalEntriesQueryResponse(
        List<JournalEntry> entries,
        int totalCount)
    {
        Entries = entries;
        TotalCount = totalCount;
    }

    [ProtoMember(1)]
    public List<JournalEntry> Entries { get; set; }

    [ProtoMember(2)]
    public int TotalCount { get; set; }
}
