using MediatR;
using ProtoBuf;
using Weltetor.Wildcat.Shared.AuditLogs;

namespace Weltetor.Wildcat.Shared.Communication.Archive.V1.SkatteverketReport.V0.Queries.AuditLogs;

/// <summary>
/// Filter and paging cursor for audit logs.
/// </summary>
[ProtoContract]
public class AuditLogsQuery
{
    public AuditLogsQuery()
    {
    }

    public AuditLogsQuery(Guid outletId, List<Guid> clientIds, DateTime startTime, DateTime endTime,
        List<AuditLogTypes> types, DateTime? afterTimestamp, Guid? afterId, int take)
    {
        OutletId = outletId;
        ClientIds = clientIds;
        StartTime = startTime;
        EndTime = endTime;
        Types = types;
        AfterTimestamp = afterTimestamp;
        AfterId = afterId;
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
    public List<AuditLogTypes> Types { get; set; }
    
    [ProtoMember(6)]
    public DateTime? AfterTimestamp { get; set; }
    
    /// <summary>
    /// Take has tag 7 and AfterId has tag 8. The tag, not the order in the source, decides the wire
    /// layout.
    /// </summary>
    [ProtoMember(7)]
    public int Take { get; set; }

    /// <summary>
    /// Tie-breaker for keyset pagination: lets the caller resume from a specific (timestamp, id)
    /// coordinate so entries that share a timestamp are not skipped or duplicated across pages.
    /// Callers passing only <see cref="AfterTimestamp"/> retain the old fallback behaviour.
    /// </summary>
    [ProtoMember(8)]
    public Guid? AfterId { get; set; }
}
