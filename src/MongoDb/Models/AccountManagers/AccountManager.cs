/*
 * Immutable account manager record that links a seller to an optional admin user and is stored in
 * the MongoDB collection "AccountManager" at version 1.0.
 */
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.AccountManagers;

[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "AccountManager", Version = "1.0")]
public class AccountManager : IArchiveModel, ICacheableDto, IVersionableDto, IDto, IMongoDbSyncable
{
  /// <summary>
  /// System.Text.Json matches these parameters to the get-only properties by name; ArchiveMetadata
  /// is not a parameter, so it is set after construction.
  /// </summary>
  [JsonConstructor]
  public AccountManager(Guid id, DateTime created, DateTime modified, Guid sellerId, Guid? adminUserId)
  {
    Id = id;
    Created = created;
    Modified = modified;
    SellerId = sellerId;
    AdminUserId = adminUserId;
  }

  public Guid Id { get; }

  public DateTime Created { get; }

  public DateTime Modified { get; }

  public Guid SellerId { get; }

  public Guid? AdminUserId { get; }

  public IArchiveMetadata? ArchiveMetadata { get; set; }
}
