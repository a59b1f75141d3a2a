/*
 * One page of audit log entries. TotalCount is nullable, so a response may carry no total and
 * callers have to accept null.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Archive.V1.SkatteverketReport.V0.Queries.AuditLogs;

[ProtoContract]
public class AuditLogsQueryResponse
{
    public AuditLogsQueryResponse()
    {
    }

    public AuditLogsQueryResponse(List<AuditLogEntry> entries, int? totalCount)
    {
        Entries = entries;
        TotalCount = totalCount;
    }

    [ProtoMember(1)]
    public List<AuditLogEntry> Entries { get; set; }

    [ProtoMember(2)]
    public int? TotalCount { get; set; }
}
