/*
 * Requests one page of a tenant's customers as a protobuf-net message; Offset and Limit are stored
 * without checks, so zero or negative values reach the receiver as sent.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0.Queries.ListByTenant;

[ProtoContract]
public class ListCustomersByTenantIdQuery
{
    public ListCustomersByTenantIdQuery(Guid tenantId, int offset, int limit)
    {
        TenantId = tenantId;
        Offset = offset;
        Limit = limit;
    }

    private ListCustomersByTenantIdQuery()
    {

    }

    [ProtoMember(1)]
    public Guid TenantId { get; set; }

    [ProtoMember(2)]
    public int Offset { get; set; }

    [ProtoMember(3)]
    public int Limit { get; set; }
}
