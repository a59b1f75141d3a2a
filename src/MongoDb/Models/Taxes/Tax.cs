/*
 * Stores a tenant's tax in the Tax collection together with its value, mandatory flag, optional
 * deletion date and per-outlet settings. It also works out which accounts those settings point to.
 * The account lookups read only OutletSettings and treat a null collection as having no settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.ValueObjects;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using ProtoBuf;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Taxes;

[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "Tax", Version = "1.1")]
public class Tax : 
    IArchiveModel
{
    [JsonConstructor]
     public Tax(Guid id, DateTime created, DateTime modified, Guid tenantId, TaxValue value, bool isMandatory, DateTime? deleted, IReadOnlyCollection<OutletTaxSettings> outletSettings)
    {  
        Id = id;
        Created = created;
        Modified = modified;
        TenantId = tenantId;
        Value = value;
        IsMandatory = isMandatory;
        Deleted = deleted;
        OutletSettings = outletSettings;
    }
    
    /// <summary>
    /// Unique Id
    /// </summary>
    public Guid Id { get; }

    /// <summary>
    /// Date of creation
    /// </summary>
    public DateTime Created { get; }
    
    /// <summary>
    /// Date of last modification
    /// </summary>
    public DateTime Modified { get; }

    /// <summary>
    /// Id of owner
    /// </summary>
    public Guid TenantId { get; } 

    /// <summary>
    /// Value object
    /// </summary>
    public TaxValue Value { get; }
    
    /// <summary>
    /// If true, item is automatically added to each sale event
    /// </summary>
    public bool IsMandatory { get; }
    
    /// <summary>
    /// Signalizes date of removal (if exists)
    /// </summary>
    public DateTime? Deleted { get; }

    /// <summary>
    /// Outlet settings
    /// </summary>
    public IReadOnlyCollection<OutletTaxSettings> OutletSettings { get; }
    
    public IArchiveMetadata? ArchiveMetadata { get; set; }

    /// <summary>
    /// Returns the AccountId of the first settings entry whose OutletId matches. The result is null
    /// when the collection is null, no entry matches, or the matching entry has no account. Later
    /// entries for the same outlet are ignored here, unlike in the GetAccountIds(outletId)
    /// overload.
    /// </summary>
    public Guid? GetAccountId(Guid outletId)
    {
        if (OutletSettings == null)
        {
            return null;
        }

        return OutletSettings.FirstOrDefault(settings => settings.OutletId == outletId)?.AccountId;
    }

    /// <summary>
    /// Collects the distinct accounts across every outlet and skips entries without an AccountId.
    /// Because the result is a set, two outlets that share one account yield it only once.
    /// </summary>
    public HashSet<Guid> GetAccountIds()
    {
        if (OutletSettings == null)
        {
            return new HashSet<Guid>();
        }

        HashSet<Guid> accountIds = new HashSet<Guid>();

        foreach (OutletTaxSettings outletSettings in OutletSettings)
        {
            if (outletSettings.AccountId.HasValue)
            {
                accountIds.Add(outletSettings.AccountId.Value);
            }
        }

        return accountIds;
    }

    /// <summary>
    /// Works like the parameterless overload but only over entries for the given outlet, so every
    /// duplicate entry for that outlet counts. For example, two entries for outlet A with accounts
    /// X and X give {X}, while accounts X and Y give {X, Y}.
    /// </summary>
    public HashSet<Guid> GetAccountIds(Guid outletId)
    {
        if (OutletSettings == null)
        {
            return new HashSet<Guid>();
        }

        HashSet<Guid> accountIds = new HashSet<Guid>();

        foreach (OutletTaxSettings outletSettings in OutletSettings.Where(settings => settings.OutletId == outletId))
        {
            if (outletSettings.AccountId.HasValue)
            {
                accountIds.Add(outletSettings.AccountId.Value);
            }
        }

        return accountIds;
    }
}
