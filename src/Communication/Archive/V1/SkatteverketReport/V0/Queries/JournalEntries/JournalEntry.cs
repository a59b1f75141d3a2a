/*
 * Defines a protobuf-net message for one journal entry: ids, type strings, a timestamp, optional
 * outlet, client and user ids, and a string payload.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Archive.V1.SkatteverketReport.V0.Queries.JournalEntries;

[ProtoContract]
public class JournalEntry
{
    public JournalEntry()
    {
    }

    public JournalEntry(
        Guid id,
        string type,
        string groupType,
        DateTime timestamp,
        Guid aggregateId,
        Guid? outletId,
        Guid? clientId,
        Guid? identityUserId,
        string payload)
    {
        Id = id;
        Type = type;
        GroupType = groupType;
        Timestamp = timestamp;
        AggregateId = aggregateId;
        OutletId = outletId;
        ClientId = clientId;
        IdentityUserId = identityUserId;
        Payload = payload;
    }
    
    /// <summary>
    /// Tags 1 to 9 identify the fields on the wire, so renumbering or reusing a tag breaks exchange
    /// with peers that use the current numbers.
    /// </summary>
    [ProtoMember(1)]
    public Guid Id { get; set; }
    
    [ProtoMember(2)]
    public string Type { get; set; }

    [ProtoMember(3)]
    public string GroupType { get; set; }
    
    [ProtoMember(4)]
    public DateTime Timestamp { get; set; }

    [ProtoMember(5)]
    public Guid AggregateId { get; set; }
    
    /// <summary>
    /// A null value is left out of the message, so receivers get null rather than Guid.Empty for an
    /// absent id.
    /// </summary>
    [ProtoMember(6)]
    public Guid? OutletId { get; set; }
    
    [ProtoMember(7)]
    public Guid? ClientId { get; set; }
    
    [ProtoMember(8)]
    public Guid? IdentityUserId { get; set; }
    
    [ProtoMember(9)]
    public string Payload { get; set; }
}
