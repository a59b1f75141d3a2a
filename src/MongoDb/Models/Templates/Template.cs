/*
 * Holds a named template record tied to a service string. The attribute below tags it for the
 * MongoDB collection "Template" at version "1.0". Its constructor copies each argument unchanged
 * and leaves ArchiveMetadata null.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Templates;

[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "Template", Version = "1.0")]
public class Template : IArchiveModel
{
    [JsonConstructor]
    [Newtonsoft.Json.JsonConstructor]
    public Template(Guid id, string name, string service, DateTime? deleted)
    {
        Id = id;
        Name = name;
        Service = service;
        Deleted = deleted;
    }

    private Template()
    {
    }

    public Guid Id { get; }

    /// <summary>
    /// The private setter means only code inside this class can change Name, while Id has no setter
    /// at all and is fixed once constructed.
    /// </summary>
    public string Name { get; private set; }

    public string Service { get; private set; }
    
    public DateTime? Deleted { get; private set; }

    public IArchiveMetadata? ArchiveMetadata { get; set; }
}
