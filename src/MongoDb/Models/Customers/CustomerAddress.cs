/*
 * Holds one address entry of a Customer, deserialized through its Newtonsoft.Json constructor and
 * kept immutable by get-only properties.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Customers;

public class CustomerAddress : IDto
{
    [JsonConstructor]
    public CustomerAddress(Guid id,
                           DateTime created,
                           DateTime modified,
                           AddressTypes addressType,
                           string title,
                           Address address,
                           string note)
    {
        Id = id;
        Created = created;
        Modified = modified;
        AddressType = addressType;
        Title = title;
        Address = address;
        Note = note;
    }

    public Guid Id { get; }
    
    public DateTime Created { get; }
    
    public DateTime Modified { get; }
    
    /// <summary>
    /// Customer.GetAddress ranks entries by this value: Home first, Work second and anything else
    /// last.
    /// </summary>
    public AddressTypes AddressType { get; }
    
    public string Title { get; }
    
    /// <summary>
    /// Customer.GetAddress returns this value passed through CopyOf, not this instance itself.
    /// </summary>
    public Address Address { get; }
    
    public string Note { get; }
}
