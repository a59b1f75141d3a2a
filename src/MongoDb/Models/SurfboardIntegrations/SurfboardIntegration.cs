using System;
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using MongoDB.Bson.Serialization.Attributes;
using MongoDB.Bson.Serialization.IdGenerators;
using ProtoBuf;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.SurfboardIntegrations;

/// <summary>
/// Stored in the SurfboardIntegration collection; the card-terminal integration of one outlet
/// within a tenant.
/// </summary>
[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "SurfboardIntegration", Version = "1.0")]
public class SurfboardIntegration : 
    IArchiveModel
{
    /// <summary>
    /// Deserializers bind constructor parameters by name, so renaming a parameter stops that value
    /// from loading.
    /// </summary>
    [JsonConstructor]
    public SurfboardIntegration(Guid id, DateTime created, DateTime modified, Guid tenantId, Guid outletId, bool isActive, Guid pricePlanId, string applicationId, string merchantId, bool syncTransactionFeesWithIntegrations)
    {  
        Id = id;
        Created = created;
        Modified = modified;
        TenantId = tenantId;
        OutletId = outletId;
        IsActive = isActive;
        PricePlanId = pricePlanId;
        ApplicationId = applicationId;
        MerchantId = merchantId;
        SyncTransactionFeesWithIntegrations = syncTransactionFeesWithIntegrations;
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
    /// Id of an owner
    /// </summary>
    public Guid TenantId { get; }
    
    /// <summary>
    /// Id of an outlet
    /// </summary>
    public Guid OutletId { get; }

    /// <summary>
    /// Signalizes status of integration
    /// </summary>
    public bool IsActive { get; }
    
    /// <summary>
    /// Default price plan used for transactional fees
    /// </summary>
    public Guid PricePlanId { get; }

    /// <summary>
    /// Unique Id of merchant application
    /// </summary>
    public string ApplicationId { get; }

    /// <summary>
    /// Id of merchant in merchant database
    /// </summary>
    public string MerchantId { get; }
    
    /// <summary>
    /// If true, fee account movements are added as real movements to account
    /// </summary>
    public bool SyncTransactionFeesWithIntegrations { get; }
    
    /// <summary>
    /// Settable, unlike the other properties, so archive data can be attached after the record is
    /// built.
    /// </summary>
    public IArchiveMetadata? ArchiveMetadata { get; set; }
}
