/*
 * Sends an outlet's client group over the message queue as a protobuf-net contract. It holds
 * voucher tracking settings, five free-form custom strings, soft-delete and audit timestamps, and
 * the owning outlet id. The constructor parameter order keeps the custom fields together, while
 * their wire tags do not.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Outlets.ClientGroups;

[ProtoContract]
public class ClientGroup : IMessageQueueDto
{
    public ClientGroup(
        Guid id,
        string name,
        VoucherTracking voucherTracking,
        string custom1,
        string custom2,
        string custom3,
        string custom4,
        string custom5,
        DateTime? deleted,
        DateTime created,
        DateTime modified,
        Guid outletId)
    {
        Id = id;
        Name = name;
        VoucherTracking = voucherTracking;
        Custom1 = custom1;
        Custom2 = custom2;
        Custom3 = custom3;
        Custom4 = custom4;
        Custom5 = custom5;
        Deleted = deleted;
        Created = created;
        Modified = modified;
        // OutletId is assigned last here though it sits at tag 11, so parameter order and tag
        // order are separate concerns when adding fields.
        OutletId = outletId;
    }

    public ClientGroup()
    {
        // Needed for protobuf serialization
    }
    
    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public string Name { get; set; }

    [ProtoMember(3)]
    public VoucherTracking VoucherTracking { get; set; }

    [ProtoMember(4)]
    public string Custom1 { get; set; }

    [ProtoMember(5)]
    public string Custom2 { get; set; }

    [ProtoMember(6)]
    public string Custom3 { get; set; }

    [ProtoMember(7)]
    public string Custom4 { get; set; }

    [ProtoMember(8)]
    public DateTime? Deleted { get; set; }
    
    // Default
    [ProtoMember(9)]
    public DateTime Created { get; set; }
    
    // Default
    [ProtoMember(10)]
    public DateTime Modified { get; set; }
    
    [ProtoMember(11)]
    public Guid OutletId { get; set; }

    /// <summary>
    /// Custom5 has tag 12 instead of 8, which Deleted holds; each tag must stay unique, and tags 8
    /// to 11 are already taken.
    /// </summary>
    [ProtoMember(12)]
    public string Custom5 { get; set; }
    
    public Version GetDtoVersion() => new(1,3);
}
