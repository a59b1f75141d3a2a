using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Customers;

/// <summary>Tenant/outlet reservation rating totals.</summary>
public class CustomerReservationRatingRollup : IDto
{
    [JsonConstructor]
    public CustomerReservationRatingRollup(
        Guid tenantId,
        Guid outletId,
        int count,
        int sum,
        DateTime lastRatedAt)
    {
        // Count and Sum are stored separately so an average can be derived; no division happens
        // here, so a zero count is stored as is.
        TenantId = tenantId;
        OutletId = outletId;
        Count = count;
        Sum = sum;
        LastRatedAt = lastRatedAt;
    }

    /// <summary>Owning tenant.</summary>
    public Guid TenantId { get; }

    /// <summary>Outlet owning the ratings.</summary>
    public Guid OutletId { get; }

    /// <summary>Rating count.</summary>
    public int Count { get; }

    /// <summary>Rating sum.</summary>
    public int Sum { get; }

    /// <summary>UTC instant of the last rating.</summary>
    public DateTime LastRatedAt { get; }
}
