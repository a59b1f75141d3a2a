/*
 * Message-queue contract for a product group of one tenant, carrying its tax assignments and
 * per-outlet settings as nested collections. The object is plain data: the full constructor copies
 * arguments as given, the empty one serves serializers, and GetDtoVersion labels the shape as 1.3.
 * Protobuf field numbers 1 to 9 define the wire layout, so they must not be renumbered or reused.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.ProductGroups;

using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

[ProtoContract]
public class ProductGroup : IMessageQueueDto
{
    public ProductGroup(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid tenantId,
        string name,
        ProductGroupTypes type,
        DateTime? deleted,
        IReadOnlyCollection<ProductGroupTax> taxes,
        IReadOnlyCollection<ProductGroupOutletSettings> outletSettings)
    {
        Id = id;
        Created = created;
        Modified = modified;
        TenantId = tenantId;
        Name = name;
        Type = type;
        Deleted = deleted;
        Taxes = taxes;
        OutletSettings = outletSettings;
    }
    
    public ProductGroup()
    {
    }

    [ProtoMember(1)]
    public Guid Id { get; set; }
    [ProtoMember(2)]
    public DateTime Created { get; set; }
    [ProtoMember(3)]
    public DateTime Modified { get; set; }
    [ProtoMember(4)]
    public Guid TenantId { get; set; }
    [ProtoMember(5)]
    public string Name { get; set; }
    [ProtoMember(6)]
    public ProductGroupTypes Type { get; set; }
    /// <summary>
    /// A null Deleted means the group carries no deletion time.
    /// </summary>
    [ProtoMember(7)]
    public DateTime? Deleted { get; set; }
    [ProtoMember(8)]
    public IReadOnlyCollection<ProductGroupTax> Taxes { get; set; }
    [ProtoMember(9)]
    public IReadOnlyCollection<ProductGroupOutletSettings> OutletSettings { get; set; }

    public Version GetDtoVersion()
    {
        return new Version(1, 3);
    }
}
