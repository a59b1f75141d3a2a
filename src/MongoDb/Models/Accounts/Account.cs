/*
 * Immutable account record scoped to a tenant, stored in the MongoDB collection "Account" at
 * version 1.1, with an optional deletion timestamp.
 */
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.ValueObjects;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Accounts;

[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "Account", Version = "1.1")]
public class Account : IArchiveModel, ICacheableDto, IVersionableDto, IDto, IMongoDbSyncable
{
  /// <summary>
  /// The parameter names match the property names, which System.Text.Json needs in order to bind
  /// each JSON value to its get-only property. ArchiveMetadata stays settable because it is not
  /// passed here.
  /// </summary>
  [JsonConstructor]
  public Account(Guid id, Guid tenantId, DateTime created, DateTime modified, string name, string number, string description, DateTime? deleted)
  {
    Id = id;
    TenantId = tenantId;
    Created = created;
    Modified = modified;
    Name = name;
    Number = number;
    Description = description;
    Deleted = deleted;
  }

  public Guid Id { get; }

  public Guid TenantId { get; }

  public DateTime Created { get; }

  public DateTime Modified { get; }

  public string Name { get; }

  public string Number { get; }

  public string Description { get; }

  public DateTime? Deleted { get; }

  public IArchiveMetadata? ArchiveMetadata { get; set; }
}
