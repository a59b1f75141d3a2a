using System;
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Sellers;

/// <summary>
/// Stored in the Seller collection; unlike the other records it has no tenant id.
/// </summary>
[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "Seller", Version = "1.0")]
public class Seller : 
    IArchiveModel
{
    /// <summary>
    /// Deserializers bind constructor parameters by name, so renaming a parameter stops that value
    /// from loading.
    /// </summary>
    [JsonConstructor]
    public Seller(Guid id, string name, DateTime created, DateTime modified)
    {  
        Id = id;
        Name = name;
        Created = created;
        Modified = modified;
    }
    
    /// <summary>
    /// Unique Id
    /// </summary>
    public Guid Id { get; }
    
    /// <summary>
    /// Name of seller
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Date of creation
    /// </summary>
    public DateTime Created { get; }
    
    /// <summary>
    /// Date of last modification
    /// </summary>
    public DateTime Modified { get; }
    
    /// <summary>
    /// Settable, unlike the other properties, so archive data can be attached after the record is
    /// built.
    /// </summary>
    public IArchiveMetadata? ArchiveMetadata { get; set; }
}
