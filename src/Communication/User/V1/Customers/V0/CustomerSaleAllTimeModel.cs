/*
 * Protobuf-net model of a customer's all-time sales at one outlet within a tenant. It holds total
 * spend as Money, with separate counts of online and POS orders. A per-order-format breakdown list
 * is included too. The constructor stores each value as given, with no check that the breakdown
 * matches the totals.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0
{
    [ProtoContract]
    public class CustomerSaleAllTimeModel
    {
        public CustomerSaleAllTimeModel(Guid id, Guid outletId, Guid tenantId, Money totalSpent, int totalOnlineOrders, int totalPosOrders, List<CustomerOrderFormatSaleModel> customerOrderFormatSales)
        {
            Id = id;
            OutletId = outletId;
            TenantId = tenantId;
            TotalSpent = totalSpent;
            // The online and POS counts are separate fields, so a total order count is their sum;
            // for example, 3 online and 5 POS give 8.
            TotalOnlineOrders = totalOnlineOrders;
            TotalPosOrders = totalPosOrders;
            CustomerOrderFormatSales = customerOrderFormatSales;
        }

        private CustomerSaleAllTimeModel() { }

        [ProtoMember(1)]
        public Guid Id { get; set; }

        [ProtoMember(2)]
        public Guid OutletId { get; set; }

        [ProtoMember(3)]
        public Guid TenantId { get; set; }

        [ProtoMember(4)]
        public Money TotalSpent { get; set; }

        [ProtoMember(5)]
        public int TotalOnlineOrders { get; set; }

        [ProtoMember(6)]
        public int TotalPosOrders { get; set; }

        /// <summary>
        /// A null list and an empty list are stored as given.
        /// </summary>
        [ProtoMember(7)]
        public List<CustomerOrderFormatSaleModel> CustomerOrderFormatSales { get; set; }
    }
}
