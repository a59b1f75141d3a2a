/*
 * Describes a tenant's fee stored in MongoDB under the collection name Fee at version 1.1. It
 * holds a tax-inclusive Money amount, a sort position, tax links and optional per-outlet settings.
 * The lookup methods read OutletSettings for account ids and treat a null collection like an empty
 * one.
 */
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.ValueObjects;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Fees;

[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "Fee", Version = "1.1")]
public class Fee : IArchiveModel
{
    [JsonConstructor]
    public Fee(Guid id,
               DateTime created,
               DateTime modified,
               Guid tenantId,
               string name,
               Money amountInclTax,
               SortPosition position,
               DateTime? deleted,
               IReadOnlyCollection<FeeTax> taxes,
               IReadOnlyCollection<FeeOutletSettings>? outletSettings)
    {
        Id = id;
        Created = created;
        Modified = modified;
        TenantId = tenantId;
        Name = name;
        AmountInclTax = amountInclTax;
        Position = position;
        Deleted = deleted;
        Taxes = taxes;
        OutletSettings = outletSettings;
    }
    
    public Guid Id { get; }
    
    public DateTime Created { get; }
    
    public DateTime Modified { get; }
    
    public Guid TenantId { get; }

    public string Name { get; }

    public Money AmountInclTax { get; }

    public SortPosition Position { get; }

    public DateTime? Deleted { get; }

    public IReadOnlyCollection<FeeTax> Taxes { get; }

    public IReadOnlyCollection<FeeOutletSettings>? OutletSettings { get; }
    
    public IArchiveMetadata? ArchiveMetadata { get; set; }
    
    /// <summary>
    /// Returns the AccountId of the first setting whose OutletId matches. It gives null when
    /// OutletSettings is null, nothing matches, or that first match has no account. A later match
    /// that has an account is ignored here, though GetAccountIds(outletId) counts it.
    /// </summary>
    public Guid? GetAccountId(Guid outletId) => OutletSettings?.FirstOrDefault(settings => settings.OutletId == outletId)?.AccountId;
    
    /// <summary>
    /// Collects every non-null AccountId across all outlets, and the set drops duplicates. For
    /// example, settings [(O1, A), (O2, A), (O3, none)] give {A}.
    /// </summary>
    public HashSet<Guid> GetAccountIds()
    {
        if (OutletSettings is null)
            return [];
        
        HashSet<Guid> accountIds = [];

        foreach (FeeOutletSettings setting in OutletSettings)
            if (setting.AccountId.HasValue)
                accountIds.Add(setting.AccountId.Value);

        return accountIds;
    }
    
    /// <summary>
    /// Works like the parameterless overload but only over the settings for outletId. For example,
    /// two settings for O1 with accounts A and B give {A, B}.
    /// </summary>
    public HashSet<Guid> GetAccountIds(Guid outletId)
    {
        if (OutletSettings is null)
            return [];
        
        HashSet<Guid> accountIds = [];

        foreach (FeeOutletSettings setting in OutletSettings
                                             .Where(settings => settings.OutletId == outletId))
        {
            if (setting.AccountId.HasValue)
                accountIds.Add(setting.AccountId.Value);
        }

        return accountIds;
    }
}
