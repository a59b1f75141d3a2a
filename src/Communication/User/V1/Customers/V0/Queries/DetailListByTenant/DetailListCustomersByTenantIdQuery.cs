/*
 * Protobuf-net query for a page of customer details by tenant. Offset is the number of records to
 * skip and Limit the page size, and neither is range-checked.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0.Queries.DetailListByTenant
{
    [ProtoContract]
    public class DetailListCustomersByTenantIdQuery
    {
        public DetailListCustomersByTenantIdQuery(Guid tenantId, int offset, int limit) { TenantId = tenantId; Offset = offset; Limit = limit; }

        private DetailListCustomersByTenantIdQuery() { }

        [ProtoMember(1)]
        public Guid TenantId { get; set; }

        [ProtoMember(2)]
        public int Offset { get; set; }

        [ProtoMember(3)]
        public int Limit { get; set; }
    }
}
