using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Users.Customers;

/// <summary>
/// Represents total sales amount and order count for a specific order format.
/// Aggregated across all time for customer analytics.
/// </summary>
[ProtoBuf.ProtoContract]
public class CustomerOrderFormatSale
{
	/// <summary>
	/// All-time totals for one order format. OrderCount is an int, so values above int.MaxValue
	/// cannot be carried.
	/// </summary>
	public CustomerOrderFormatSale(
		OrderFormats orderFormat,
		int orderCount,
		Money totalAmount
	)
	{
		OrderFormat = orderFormat;
		OrderCount = orderCount;
		TotalAmount = totalAmount;
	}

	public CustomerOrderFormatSale()
	{
	}

	[ProtoBuf.ProtoMember(1)]
	public OrderFormats OrderFormat { get; set; }

	[ProtoBuf.ProtoMember(2)]
	public int OrderCount { get; set; }

	/// <summary>
	/// TotalAmount is a Money value, so the currency travels with the amount.
	/// </summary>
	[ProtoBuf.ProtoMember(3)]
	public Money TotalAmount { get; set; }
}
