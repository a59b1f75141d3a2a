/*
 * Holds a product group's settings for one outlet: an optional account, voucher tracking and five
 * free-text custom fields.
 */
using Weltetor.Wildcat.Shared.Dtos;
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.ProductGroups;

[method: JsonConstructor]
public class ProductGroupOutletSettings(
	Guid id,
	Guid outletId,
	Guid? accountId,
	VoucherTracking voucherTracking,
	string custom1,
	string custom2,
	string custom3,
	string custom4,
	string custom5) :
	IDto
{
	public Guid Id { get; } = id;
	public Guid OutletId { get; } = outletId;
	/// <summary>
	/// Null means this outlet adds no account. ProductGroup's set lookups skip such entries, and
	/// its outlet lookup then returns null.
	/// </summary>
	public Guid? AccountId { get; } = accountId;
	public VoucherTracking VoucherTracking { get; } = voucherTracking;
	public string Custom1 { get; } = custom1;
	public string Custom2 { get; } = custom2;
	public string Custom3 { get; } = custom3;
	public string Custom4 { get; } = custom4;
	public string Custom5 { get; } = custom5;
}
