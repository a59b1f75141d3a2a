/*
 * Describes one user within a tenant, with nested lists of authentications, outlets, permission
 * groups and product favourites held by the sibling classes. The attributes tag it for two stores:
 * a Redis entry named "TenantUser" with a 3600-second time to live at version "1.0", and a MongoDB
 * collection of the same name at version "1.2". Every value arrives through the constructor and is
 * stored as given, with no validation. Only ArchiveMetadata can change afterwards.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.MongoDb.Models.Integrations;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.TenantUsers;

[DatabaseModelProperties(DatabaseType.Redis, CollectionName = "TenantUser", TimeToLiveSeconds = 3600, Version = "1.0")]
[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "TenantUser", Version = "1.2")]
public class TenantUser : IArchiveModel
{
    /// <summary>
    /// System.Text.Json builds instances through this constructor and binds each parameter to the
    /// property of the same name, so renaming a parameter without its property breaks
    /// deserialization. The collections are neither copied nor null-checked: each property keeps
    /// the reference passed in, so a caller still holding a mutable list can change what it
    /// exposes.
    /// </summary>
    [JsonConstructor]
    public TenantUser(
        Guid id,
        Guid tenantId,
        DateTime created,
        DateTime modified,
        Guid? identityUserId,
        EmailAddress email,
        PersonalName name,
        string? socialSecurityNumber,
        bool receiveBroadcastEmails,
        bool isSystemUser,
        Guid? integrationId,
        IntegrationTypes? integrationType,
        DateTime? disabled,
        DateTime? deleted,
        bool isTenantAdmin,
        IReadOnlyCollection<TenantUserAuthentication> authentications,
        IReadOnlyCollection<TenantUserOutlet> outlets,
        IReadOnlyCollection<TenantUserPermissionGroup> permissionGroups,
        IReadOnlyCollection<TenantUserProductFavourite> productFavourites)
    {
        Id = id;
        TenantId = tenantId;
        Created = created;
        Modified = modified;
        IdentityUserId = identityUserId;
        Email = email;
        Name = name;
        SocialSecurityNumber = socialSecurityNumber;
        ReceiveBroadcastEmails = receiveBroadcastEmails;
        IsSystemUser = isSystemUser;
        IntegrationId = integrationId;
        IntegrationType = integrationType;
        Disabled = disabled;
        Deleted = deleted;
        IsTenantAdmin = isTenantAdmin;
        Authentications = authentications;
        Outlets = outlets;
        PermissionGroups = permissionGroups;
        ProductFavourites = productFavourites;
    }

    /// <summary>
    /// Private and empty, so it can be reached only from inside the class or by reflection, and it
    /// leaves every property at its default.
    /// </summary>
    private TenantUser()
    {
    }

    public Guid Id { get; }

    public Guid TenantId { get; }

    public DateTime Created { get; }

    public DateTime Modified { get; }

    /// <summary>
    /// IdentityUserId and IntegrationId are both nullable, so a user may exist with neither one
    /// linked.
    /// </summary>
    public Guid? IdentityUserId { get; }

    public EmailAddress Email { get; }

    public PersonalName Name { get; }

    public string? SocialSecurityNumber { get; }

    public bool ReceiveBroadcastEmails { get; }

    public bool IsSystemUser { get; }

    public Guid? IntegrationId { get; }

    public IntegrationTypes? IntegrationType { get; }

    public DateTime? Disabled { get; }

    public DateTime? Deleted { get; }

    public bool IsTenantAdmin { get; }

    public IReadOnlyCollection<TenantUserAuthentication> Authentications { get; }

    public IReadOnlyCollection<TenantUserOutlet> Outlets { get; }

    public IReadOnlyCollection<TenantUserPermissionGroup> PermissionGroups { get; }

    public IReadOnlyCollection<TenantUserProductFavourite> ProductFavourites { get; }

    /// <summary>
    /// Not a constructor parameter, so it stays null after construction until assigned; it is the
    /// only settable property in this class.
    /// </summary>
    public IArchiveMetadata? ArchiveMetadata { get; set; }
}
