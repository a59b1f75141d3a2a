using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Users.Customers;

/// <summary>
/// Represents a customer's aggregated metrics at the outlet level.
/// Includes total spent, order counts, order format sales breakdown, first/last order timestamps.
/// This represents all-time aggregated metrics for customer engagement and segmentation.
/// Now includes tenantId directly instead of relying on navigation properties.
/// </summary>
[ProtoBuf.ProtoContract]
public class CustomerSaleAllTime
{
	/// <summary>
	/// Totals for one customer at one outlet. TenantId is stored on the row itself so routing does
	/// not need outlet data.
	/// </summary>
	public CustomerSaleAllTime(
		Guid id,
		DateTime created,
		DateTime modified,
		Guid outletId,
		Guid tenantId,
		Money totalSpent,
		int totalOnlineOrders,
		int totalPosOrders,
		DateTime? firstOrder,
		DateTime? lastOrder,
		List<CustomerOrderFormatSale> orderFormatSales
	)
	{
		Id = id;
		Created = created;
		Modified = modified;
		OutletId = outletId;
		TenantId = tenantId;
		TotalSpent = totalSpent;
		TotalOnlineOrders = totalOnlineOrders;
		TotalPosOrders = totalPosOrders;
		FirstOrder = firstOrder;
		LastOrder = lastOrder;
		OrderFormatSales = orderFormatSales;
	}

	public CustomerSaleAllTime()
	{
	}

	[ProtoBuf.ProtoMember(1)]
	public Guid Id { get; set; }

	[ProtoBuf.ProtoMember(2)]
	public DateTime Created { get; set; }

	[ProtoBuf.ProtoMember(3)]
	public DateTime Modified { get; set; }

	[ProtoBuf.ProtoMember(4)]
	public Guid OutletId { get; set; }

	[ProtoBuf.ProtoMember(5)]
	public Guid TenantId { get; set; }

	[ProtoBuf.ProtoMember(6)]
	public Money TotalSpent { get; set; }

	[ProtoBuf.ProtoMember(7)]
	public int TotalOnlineOrders { get; set; }

	[ProtoBuf.ProtoMember(8)]
	public int TotalPosOrders { get; set; }

	[ProtoBuf.ProtoMember(9)]
	public DateTime? FirstOrder { get; set; }

	[ProtoBuf.ProtoMember(10)]
	public DateTime? LastOrder { get; set; }

	/// <summary>
	/// The per-format breakdown sits in this list alongside the outlet totals above.
	/// </summary>
	[ProtoBuf.ProtoMember(11)]
	public List<CustomerOrderFormatSale> OrderFormatSales { get; set; }
}
