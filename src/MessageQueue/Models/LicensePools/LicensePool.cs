/*
 * Carries a license pool record over the message queue as a protobuf-net contract: a tenant-owned
 * pool with a name, an address and the ids of the outlets it covers.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.LicensePools;

[ProtoContract]
public class LicensePool : IMessageQueueDto
{
    public LicensePool(
        Guid id,
        Guid tenantId,
        Address address,
        string name,
        List<Guid> outletIds,
        DateTime? deleted)
    {
        Id = id;
        TenantId = tenantId;
        Address = address;
        Name = name;
        // OutletIds keeps the caller's list instance rather than a copy.
        OutletIds = outletIds;
        Deleted = deleted;
    }

    public LicensePool()
    {
        // Needed for protobuf serialization
    }

    [ProtoMember(1)]
    public Guid Id { get; set; }
    
    [ProtoMember(2)]
    public Guid TenantId { get; set; }
    
    [ProtoMember(3)]
    public Address Address { get; set; }
    
    [ProtoMember(4)]
    public string Name { get; set; }
    
    [ProtoMember(5)]
    public List<Guid> OutletIds { get; set; }
    
    /// <summary>
    /// Nullable, so an unset value round-trips as null instead of DateTime.MinValue.
    /// </summary>
    [ProtoMember(6)]
    public DateTime? Deleted { get; set; }

    public Version GetDtoVersion() => new(1,0);
}
