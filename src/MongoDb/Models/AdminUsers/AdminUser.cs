/*
 * Admin user record that is cached in Redis and stored in MongoDB, carrying identity link, email,
 * name, role, and optional deletion and disable timestamps.
 */
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Models.Users;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.ValueObjects;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.AdminUsers;

/// <summary>
/// The two stores use separate settings: Redis entries expire after 3600 seconds (one hour) at
/// version 1.0, while MongoDB documents are at version 1.2.
/// </summary>
[DatabaseModelProperties(DatabaseType.Redis, CollectionName = "AdminUser", TimeToLiveSeconds = 3600, Version = "1.0")]
[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "AdminUser", Version = "1.2")]
public class AdminUser : IUser, IArchiveModel, ICacheableDto, IVersionableDto, IDto, IMongoDbSyncable
{
  [JsonConstructor]
  public AdminUser(Guid id, Guid identityUserId, EmailAddress email, PersonalName name, AdminRoles role, DateTime created, DateTime? deleted, DateTime? disabled)
  {
    Id = id;
    IdentityUserId = identityUserId;
    Email = email;
    Name = name;
    Role = role;
    Created = created;
    Deleted = deleted;
    Disabled = disabled;
  }

  /// <summary>
  /// Leaves every property at its default value.
  /// </summary>
  private AdminUser()
  { }

  public Guid Id { get; }

  public Guid IdentityUserId { get; }

  public EmailAddress Email { get; }

  public PersonalName Name { get; }

  public AdminRoles Role { get; }

  public DateTime Created { get; }

  public DateTime? Deleted { get; }

  public DateTime? Disabled { get; }

  /// <summary>
  /// These flags are derived from the timestamps and marked JsonIgnore, so they are never
  /// serialized and cannot disagree with Deleted or Disabled.
  /// </summary>
  [JsonIgnore]
  public bool IsDeleted => Deleted.HasValue;

  [JsonIgnore]
  public bool IsDisabled => Disabled.HasValue;

  public IArchiveMetadata? ArchiveMetadata { get; set; }
}
