/*
 * Links a tenant user entry to an outlet by id; OutletId is nullable, so an entry may name no
 * outlet at all.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.TenantUsers;

public class TenantUserOutlet : IDto
{
    [JsonConstructor]
    public TenantUserOutlet(Guid id, Guid? outletId)
    {
        Id = id;
        OutletId = outletId;
    }

    public Guid Id { get; }

    public Guid? OutletId { get; }
}
