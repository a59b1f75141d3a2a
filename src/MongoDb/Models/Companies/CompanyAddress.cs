/*
 * Describes one entry of a company's address list: an id, an address type and the address itself,
 * all fixed at construction. Company.InvoiceAddress selects among these entries by AddressType.
 */
using System.Text.Json.Serialization;

using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Companies;

public class CompanyAddress : IDto
{
    [JsonConstructor]
    public CompanyAddress(Guid id, AddressTypes addressType, GeneralAddress address)
    {
        Id = id;
        AddressType = addressType;
        Address = address;
    }

    public Guid Id { get; }
    public AddressTypes AddressType { get; }
    public GeneralAddress Address { get; }
}
