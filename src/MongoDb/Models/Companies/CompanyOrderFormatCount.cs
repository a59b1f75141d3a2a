/*
 * Pairs an order format with a count as one element of Company.OrderFormatCounts. Its constructor
 * is marked for Newtonsoft.Json, not System.Text.Json.
 */
using Weltetor.Wildcat.Shared.Dtos;

using Newtonsoft.Json;

using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Companies;

public class CompanyOrderFormatCount : IDto
{
    [JsonConstructor]
    public CompanyOrderFormatCount(OrderFormats orderFormat, long count)
    {
        OrderFormat = orderFormat;
        Count = count;
    }

    public OrderFormats OrderFormat { get; }
    public long Count { get; }
}
