/*
 * Returns one page of customer list rows together with its paging metadata as a protobuf-net
 * message.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0.Queries.ListByTenant;

[ProtoContract]
public class ListCustomersByTenantIdQueryResponse
{
    public ListCustomersByTenantIdQueryResponse(List<CustomerListItemModel> items, PagedResponseMetadataModel meta)
    {
        Items = items;
        Meta = meta;
    }

    /// <summary>
    /// Leaves Items and Meta null despite the default! initializers, so code using this constructor
    /// must assign both before reading them.
    /// </summary>
    public ListCustomersByTenantIdQueryResponse()
    {

    }

    [ProtoMember(1)]
    public List<CustomerListItemModel> Items { get; set; } = default!;

    [ProtoMember(2)]
    public PagedResponseMetadataModel Meta { get; set; } = default!;
}
