/*
 * Holds a client group record for the MongoDB "ClientGroup" collection at model version 1.1. Every
 * field is get-only and set once through the constructor, which System.Text.Json uses when
 * deserializing. ArchiveMetadata is the single property that can change afterwards.
 */
using System.Text.Json.Serialization;

using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.ClientGroups;

[DatabaseModelProperties(
    database: DatabaseType.MongoDB,
    Version = "1.1",
    CollectionName = "ClientGroup")]
public class ClientGroup : IArchiveModel
{
    /// <summary>
    /// Parameters map one-to-one to properties by name. Deleted may be null, and the five Custom
    /// strings are stored exactly as given, with no check for null or empty values.
    /// </summary>
    [JsonConstructor]
    public ClientGroup(Guid id, DateTime created, DateTime modified, Guid outletId, string name, string costCenter, string project, DateTime? deleted, string custom1, string custom2, string custom3, string custom4, string custom5)
    {
        Id = id;
        Created = created;
        Modified = modified;
        OutletId = outletId;
        Name = name;
        CostCenter = costCenter;
        Project = project;
        Deleted = deleted;
        Custom1 = custom1;
        Custom2 = custom2;
        Custom3 = custom3;
        Custom4 = custom4;
        Custom5 = custom5;
    }

    public Guid Id { get; }
    public DateTime Created { get; }
    public DateTime Modified { get; }
    public Guid OutletId { get; }
    public string Name { get; }
    public string CostCenter { get; }
    public string Project { get; }
    public DateTime? Deleted { get; }
    public string Custom1 { get; }
    public string Custom2 { get; }
    public string Custom3 { get; }
    public string Custom4 { get; }
    public string Custom5 { get; }

    public IArchiveMetadata? ArchiveMetadata { get; set; }
}
