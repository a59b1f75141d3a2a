/*
 * Links a Fee to a tax by id as one entry of Fee.Taxes, with both ids set once through the
 * constructor.
 */
using Weltetor.Wildcat.Shared.Dtos;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Fees;

public class FeeTax : IDto
{
    [JsonConstructor]
    public FeeTax(Guid id, Guid taxId)
    {
        Id = id;
        TaxId = taxId;
    }

    public Guid Id { get; }

    public Guid TaxId { get; }
}
