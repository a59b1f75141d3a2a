/*
 * Pairs a customer id with a use count as one entry of Discount.Customers. TimesUsed is stored as
 * given, with no range check.
 */
using Weltetor.Wildcat.Shared.Dtos;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Discounts;

public class DiscountCustomer : IDto
{
    [JsonConstructor]
    public DiscountCustomer(Guid customerId, int timesUsed)
    {
        CustomerId = customerId;
        TimesUsed = timesUsed;
    }

    public Guid CustomerId { get; }

    public int TimesUsed { get; }
}
