/*
 * Immutable per-order-format settings for an outlet: the formats covered, a preparation time, an
 * integer options value, a minimum order amount and the three tip percentage slots, plus creation
 * and modification times. Outlet.OrderFormatSettings holds a collection of these, and the
 * constructor stores every value without checks.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using System;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Outlets;
public class OutletOrderFormatSettings : IDto
{
    /// <summary>
    /// The aOTippingPercentages parameter binds to AOTippingPercentages because System.Text.Json
    /// matches constructor parameters to properties ignoring case.
    /// </summary>
    [System.Text.Json.Serialization.JsonConstructor]
    public OutletOrderFormatSettings(
        Guid id,
        OrderFormats orderFormats,
        TimeSpan preparationTime,
        int options,
        Money minimumOrder,
        DateTime created,
        DateTime modified,
        AOTippingPercentages aOTippingPercentages
        )
    {
        Id = id;
        OrderFormats = orderFormats;
        PreparationTime = preparationTime;
        Options = options;
        MinimumOrder = minimumOrder;
        Created = created;
        Modified = modified;
        AOTippingPercentages = aOTippingPercentages;
    }
    #region Properties
    public Guid Id { get; }
    public OrderFormats OrderFormats { get; }
    public TimeSpan PreparationTime { get; }
    public int Options { get; }
    public Money MinimumOrder { get; }
    public DateTime Created { get; }
    public DateTime Modified { get; }
    public AOTippingPercentages AOTippingPercentages { get; }
    #endregion Properties
}
