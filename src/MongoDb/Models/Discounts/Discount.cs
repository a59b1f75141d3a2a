/*
 * Describes a tenant's discount stored in MongoDB under the collection name Discount at version
 * 1.1. It holds a code, a type, order formats and a validity window by period, weekday and time.
 * It also holds an optional AllValue and lists of products and product groups with values, outlet
 * ids, and customers with use counts. The System.Text.Json constructor assigns every value once,
 * and only ArchiveMetadata can change afterwards.
 */
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Models.Discounts;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.ValueObjects;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Discounts;

[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "Discount", Version = "1.1")]
public class Discount : IArchiveModel
{
    /// <summary>
    /// Collections are stored as passed, with no copy and no null-to-empty step as in Customer. A
    /// null products argument leaves Products null, and the discount shares the caller's list
    /// instance.
    /// </summary>
    [JsonConstructor]
    public Discount(Guid id,
                    DateTime created,
                    DateTime modified,
                    Guid tenantId,
                    string name,
                    string code,
                    bool allowMultipleUses,
                    DiscountTypes type,
                    OrderFormats orderFormats,
                    TPeriod validPeriod,
                    DayOfWeekTypes validDayOfWeek,
                    TTimePeriod validTimePeriod,
                    decimal? allValue,
                    DiscountAvailabilities availabilities,
                    IReadOnlyCollection<DiscountProduct> products,
                    IReadOnlyCollection<DiscountProductGroup> productGroups,
                    IReadOnlyCollection<Guid> outlets,
                    IReadOnlyCollection<DiscountCustomer> customers,
                    DateTime? deleted)
    {
        Id = id;
        Created = created;
        Modified = modified;
        TenantId = tenantId;
        Name = name;
        Code = code;
        AllowMultipleUses = allowMultipleUses;
        Type = type;
        OrderFormats = orderFormats;
        ValidPeriod = validPeriod;
        ValidDayOfWeek = validDayOfWeek;
        ValidTimePeriod = validTimePeriod;
        AllValue = allValue;
        Availabilities = availabilities;
        Products = products;
        ProductGroups = productGroups;
        Outlets = outlets;
        Customers = customers;
        Deleted = deleted;
    }

    public Guid Id { get; }
    
    public DateTime Created { get; }
    
    public DateTime Modified { get; }

    public Guid TenantId { get; }

    public string Name { get; }

    public string Code { get; }

    public bool AllowMultipleUses { get; }

    public DiscountTypes Type { get; }

    public OrderFormats OrderFormats { get; }

    public TPeriod ValidPeriod { get; }

    public DayOfWeekTypes ValidDayOfWeek { get; }

    public TTimePeriod ValidTimePeriod { get; }

    /// <summary>
    /// Nullable, so null and 0 are distinct states that readers must tell apart.
    /// </summary>
    public decimal? AllValue { get; }

    public DiscountAvailabilities Availabilities { get; }
    
    public IReadOnlyCollection<DiscountProduct> Products { get; }

    public IReadOnlyCollection<DiscountProductGroup> ProductGroups { get; }

    public IReadOnlyCollection<Guid> Outlets { get; }

    public IReadOnlyCollection<DiscountCustomer> Customers { get; }

    public DateTime? Deleted { get; }
    
    public IArchiveMetadata? ArchiveMetadata { get; set; }
}
