/*
 * Stores a tenant's upsell group in the MongoDB collection "UpsellGroup" at version "1.2". It
 * holds a name with localized variants, the products it offers and the outlets it is shared with.
 * The constructor copies every argument, including both collection references, without checks.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.UpsellGroups;

[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "UpsellGroup", Version = "1.2")]
public class UpsellGroup : IArchiveModel
{
    /// <summary>
    /// The parameter order differs from the property order below; localizedNames comes last here.
    /// This does not matter, because System.Text.Json binds by name, so only the names must match.
    /// </summary>
    [JsonConstructor]
    public UpsellGroup(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid tenantId,
        string name,
        DateTime? deleted,
        IReadOnlyCollection<UpsellGroupProduct> products,
        IReadOnlyCollection<UpsellGroupShareItem> outletShares,
        LocalizedString localizedNames)
    {
        Id = id;
        Created = created;
        Modified = modified;
        TenantId = tenantId;
        Name = name;
        Deleted = deleted;
        Products = products;
        OutletShares = outletShares;
        LocalizedNames = localizedNames;
    }

    public Guid Id { get; }

    public DateTime Created { get; }

    public DateTime Modified { get; }

    public Guid TenantId { get; }

    public string Name { get; }

    public DateTime? Deleted { get; }

    public LocalizedString LocalizedNames { get; }

    public IReadOnlyCollection<UpsellGroupProduct> Products { get; }

    public IReadOnlyCollection<UpsellGroupShareItem> OutletShares { get; }

    /// <summary>
    /// Stays null after construction until set.
    /// </summary>
    public IArchiveMetadata? ArchiveMetadata { get; set; }
}
