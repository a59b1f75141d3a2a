/*
 * Page of tenant and outlet rows with paging metadata; both constructors keep Items non-null. Each
 * row repeats the tenant columns next to nullable outlet columns, so a row can carry a tenant with
 * no outlet.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Communication.Core.V1.Tenants.V0.Queries.Counts;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Tenants.V0.Queries.List;

[ProtoContract]
public class ListTenantsWithOutletsQueryResponse
{
    public ListTenantsWithOutletsQueryResponse()
    {
        // Protobuf-net adds items to this list while deserializing, and an empty page arrives as
        // no field at all, so starting empty keeps Items non-null.
        Items = new List<TenantWithOutletModel>();
    }

    public ListTenantsWithOutletsQueryResponse(
        List<TenantWithOutletModel> items,
        PagedResponseMetadataModel meta)
    {
        // A null items argument becomes an empty list; Meta may still be null.
        Items = items ?? new List<TenantWithOutletModel>();
        Meta = meta;
    }

    [ProtoMember(1)] public List<TenantWithOutletModel> Items { get; set; }
    [ProtoMember(2)] public PagedResponseMetadataModel Meta { get; set; }
}

[ProtoContract]
public class TenantWithOutletModel
{
    [ProtoMember(1)] public Guid TenantId { get; set; }
    [ProtoMember(2)] public string TenantName { get; set; }
    [ProtoMember(3)] public TenantTypes TenantType { get; set; }
    [ProtoMember(4)] public DateTime TenantCreated { get; set; }
    [ProtoMember(5)] public DateTime? TenantDisabled { get; set; }
    [ProtoMember(6)] public DateTime? TenantDeleted { get; set; }

    /// <summary>
    /// Outlet columns are all nullable, unlike TenantId and TenantCreated above.
    /// </summary>
    [ProtoMember(7)] public Guid? OutletId { get; set; }
    [ProtoMember(8)] public string OutletName { get; set; }
    [ProtoMember(9)] public DateTime? OutletCreated { get; set; }
    [ProtoMember(10)] public DateTime? OutletDisabled { get; set; }
    [ProtoMember(11)] public DateTime? OutletDeleted { get; set; }
    [ProtoMember(12)] public Guid? LicensePoolId { get; set; }
    [ProtoMember(13)] public Guid? AccountManagerId { get; set; }
    [ProtoMember(14)] public Guid? TenantGroupId { get; set; }
}
