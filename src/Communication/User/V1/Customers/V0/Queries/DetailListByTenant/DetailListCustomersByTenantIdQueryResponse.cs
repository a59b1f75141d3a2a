/*
 * Reply to a paged customer query. It holds the page's CustomerModel items and
 * PagedResponseMetadataModel paging data. The public parameterless constructor lets the serializer
 * fill both lists.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0.Queries.DetailListByTenant
{
    [ProtoContract]
    public class DetailListCustomersByTenantIdQueryResponse
    {
        public DetailListCustomersByTenantIdQueryResponse() { }
        public DetailListCustomersByTenantIdQueryResponse(List<CustomerModel> items, PagedResponseMetadataModel meta) { Items = items; Meta = meta; }

        [ProtoMember(1)]
        public List<CustomerModel> Items { get; set; }

        [ProtoMember(2)]
        public PagedResponseMetadataModel Meta { get; set; }
    }
}
