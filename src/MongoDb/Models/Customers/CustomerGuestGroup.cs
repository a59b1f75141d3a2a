/*
 * Links a Customer to a guest group within one tenant, as an immutable entry of
 * Customer.GuestGroups built through its Newtonsoft.Json constructor.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Customers;

public class CustomerGuestGroup : IDto
{
    [JsonConstructor]
    public CustomerGuestGroup(Guid id,
                              DateTime created,
                              DateTime modified,
                              Guid tenantId,
                              Guid guestGroupId)
    {
        Id = id;
        Created = created;
        Modified = modified;
        TenantId = tenantId;
        GuestGroupId = guestGroupId;
    }
    
    public Guid Id { get; }
    
    public DateTime Created { get; }
    
    public DateTime Modified { get; }
    
    /// <summary>
    /// Scopes the link, since nothing stops one customer carrying entries for several tenants, each
    /// with its own GuestGroupId.
    /// </summary>
    public Guid TenantId { get; }
    
    public Guid GuestGroupId { get; }
}
