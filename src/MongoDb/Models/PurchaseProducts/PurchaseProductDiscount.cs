/*
 * Records a discount's terms as stored with a purchase product: its identity and code, type, order
 * formats, validity dates, weekdays and time window, outlets and amounts.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Models.Discounts;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.PurchaseProducts;

/// <summary>
/// AllValue, ProductValue and ProductGroupValue are nullable, so each amount may be absent on its
/// own.
/// </summary>
public record PurchaseProductDiscount(
	Guid Id,
	string Name,
	string Code,
	bool AllowMultipleUses,
	DiscountTypes Type,
	OrderFormats OrderFormats,
	TPeriod ValidPeriod,
	DayOfWeekTypes ValidDayOfWeek,
	TTimePeriod ValidTimePeriod,
	decimal? AllValue,
	DiscountAvailabilities Availabilities,
	IReadOnlyList<Guid> OutletIds,
	decimal? ProductValue,
	decimal? ProductGroupValue);
