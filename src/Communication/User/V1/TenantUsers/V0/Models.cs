/*
 * Protobuf contracts for a tenant user and its outlet, permission-group and product-favourite
 * child records, plus a conversion of the wire model into the MongoDb TenantUser type.
 * TenantUserModel carries ids, timestamps, e-mail and name value objects, status flags, an
 * optional integration link and four child lists. CreateArchiveModel walks those lists and builds
 * new MongoDb child objects from only the fields that those types take. As a result, the MongoDb
 * object gets new list instances rather than the model's own lists.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;
using TenantUser = Weltetor.Wildcat.Shared.MongoDb.Models.TenantUsers.TenantUser;
using TenantUserAuthentication = Weltetor.Wildcat.Shared.MongoDb.Models.TenantUsers.TenantUserAuthentication;
using TenantUserOutlet = Weltetor.Wildcat.Shared.MongoDb.Models.TenantUsers.TenantUserOutlet;
using TenantUserPermissionGroup = Weltetor.Wildcat.Shared.MongoDb.Models.TenantUsers.TenantUserPermissionGroup;
using TenantUserProductFavourite = Weltetor.Wildcat.Shared.MongoDb.Models.TenantUsers.TenantUserProductFavourite;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.TenantUsers.V0;

[ProtoContract]
public class TenantUserModel
{
    /// <summary>
    /// All values are stored as given: Email and Name are the passed value objects, and each list
    /// is kept by reference.
    /// </summary>
    public TenantUserModel(
        Guid id,
        Guid tenantId,
        DateTime created,
        DateTime modified,
        Guid? identityUserId,
        EmailAddress email,
        PersonalName name,
        string socialSecurityNumber,
        bool receiveBroadcastEmails,
        bool isSystemUser,
        Guid? integrationId,
        IntegrationTypes? integrationType,
        DateTime? disabled,
        DateTime? deleted,
        List<TenantUserAuthenticationModel> authentications,
        List<TenantUserOutletModel> outlets,
        List<TenantUserPermissionGroupModel> permissionGroups,
        List<TenantUserProductFavouriteModel> productFavourites,
        bool isTenantAdmin)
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
        Authentications = authentications;
        Outlets = outlets;
        PermissionGroups = permissionGroups;
        ProductFavourites = productFavourites;
        IsTenantAdmin = isTenantAdmin;
    }

    /// <summary>
    /// protobuf-net creates the empty instance through this constructor and then assigns each tag
    /// through the private setters.
    /// </summary>
    private TenantUserModel() { }

    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public Guid TenantId { get; private set; }

    [ProtoMember(3)]
    public DateTime Created { get; private set; }

    [ProtoMember(4)]
    public DateTime Modified { get; private set; }

    [ProtoMember(5)]
    public Guid? IdentityUserId { get; private set; }

    [ProtoMember(6)]
    public EmailAddress Email { get; private set; }

    [ProtoMember(7)]
    public PersonalName Name { get; private set; }

    [ProtoMember(8)]
    public string SocialSecurityNumber { get; private set; }

    [ProtoMember(9)]
    public bool ReceiveBroadcastEmails { get; private set; }

    [ProtoMember(10)]
    public bool IsSystemUser { get; private set; }

    [ProtoMember(11)]
    public Guid? IntegrationId { get; private set; }

    [ProtoMember(12)]
    public IntegrationTypes? IntegrationType { get; private set; }

    /// <summary>
    /// Disabled and Deleted are nullable, so a message without tag 13 or 14 decodes them as null.
    /// </summary>
    [ProtoMember(13)]
    public DateTime? Disabled { get; private set; }

    [ProtoMember(14)]
    public DateTime? Deleted { get; private set; }

    [ProtoMember(15)]
    public List<TenantUserAuthenticationModel> Authentications { get; private set; }

    [ProtoMember(16)]
    public List<TenantUserOutletModel> Outlets { get; private set; }

    [ProtoMember(17)]
    public List<TenantUserPermissionGroupModel> PermissionGroups { get; private set; }

    [ProtoMember(18)]
    public List<TenantUserProductFavouriteModel> ProductFavourites { get; private set; }

    [ProtoMember(19)]
    public bool IsTenantAdmin { get; private set; }

    /// <summary>
    /// Builds a MongoDb TenantUser from this model. Scalar and nullable values are copied as they
    /// are, and Email and Name go through CopyOf when they are not null. Each list is projected
    /// element by element into new MongoDb objects and materialized with ToList. A null list passes
    /// through as null and does not become an empty list.
    /// </summary>
    public TenantUser CreateArchiveModel()
    {
        // Only some child fields reach the MongoDb types. Authentications keep Id, type and value.
        // Outlets keep Id and OutletId, and permission groups keep Id, group and outlet, so both
        // lose their Created and Modified stamps. Product favourites keep product, colour, outlet
        // and menu tree item, dropping their Id as well as both stamps.
        return new TenantUser(
            id: Id,
            tenantId: TenantId,
            created: Created,
            modified: Modified,
            identityUserId: IdentityUserId,
            email: Email?.CopyOf(),
            name: Name?.CopyOf(),
            socialSecurityNumber: SocialSecurityNumber,
            receiveBroadcastEmails: ReceiveBroadcastEmails,
            isSystemUser: IsSystemUser,
            integrationId: IntegrationId,
            integrationType: IntegrationType,
            disabled: Disabled,
            deleted: Deleted,
            isTenantAdmin: IsTenantAdmin,
            authentications: Authentications?.Select(
                a => new TenantUserAuthentication(
                    id: a.Id,
                    authenticationType: a.AuthenticationType,
                    authentication: a.Authentication))
                .ToList(),
            outlets: Outlets?.Select(
                o => new TenantUserOutlet(
                    id: o.Id,
                    outletId: o.OutletId))
                .ToList(),
            permissionGroups: PermissionGroups?.Select(
                p => new TenantUserPermissionGroup(
                    id: p.Id,
                    permissionGroupId: p.PermissionGroupId,
                    outletId: p.OutletId))
                .ToList(),
            productFavourites: ProductFavourites?.Select(
                pf => new TenantUserProductFavourite(
                    productId: pf.ProductId,
                    backgroundColor: pf.BackgroundColor,
                    outletId: pf.OutletId,
                    menuTreeItemId: pf.MenuTreeItemId))
                .ToList());
    }
}

/// <summary>
/// Outlet entry of a tenant user. Its OutletId is nullable, so an entry can decode with no outlet
/// value at all.
/// </summary>
[ProtoContract]
public class TenantUserOutletModel
{
    public TenantUserOutletModel(
        Guid id,
        Guid? outletId,
        DateTime created,
        DateTime modified)
    {
        Id = id;
        OutletId = outletId;
        Created = created;
        Modified = modified;
    }

    private TenantUserOutletModel() { }

    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public Guid? OutletId { get; private set; }

    [ProtoMember(3)]
    public DateTime Created { get; private set; }

    [ProtoMember(4)]
    public DateTime Modified { get; private set; }
}

/// <summary>
/// Permission group granted to a tenant user, paired with an optional OutletId and its own created
/// and modified stamps.
/// </summary>
[ProtoContract]
public class TenantUserPermissionGroupModel
{
    public TenantUserPermissionGroupModel(
        Guid id,
        Guid permissionGroupId,
        Guid? outletId,
        DateTime created,
        DateTime modified)
    {
        Id = id;
        PermissionGroupId = permissionGroupId;
        OutletId = outletId;
        Created = created;
        Modified = modified;
    }

    private TenantUserPermissionGroupModel() { }

    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public Guid PermissionGroupId { get; private set; }

    [ProtoMember(3)]
    public Guid? OutletId { get; private set; }

    [ProtoMember(4)]
    public DateTime Created { get; private set; }

    [ProtoMember(5)]
    public DateTime Modified { get; private set; }
}

/// <summary>
/// Product favourite tied to a product, an outlet and a menu tree item. Unlike the other child
/// models, its OutletId is a required Guid, so an absent tag 4 decodes as Guid.Empty.
/// </summary>
[ProtoContract]
public class TenantUserProductFavouriteModel
{
    public TenantUserProductFavouriteModel(
        Guid id,
        Guid productId,
        string backgroundColor,
        Guid outletId,
        Guid menuTreeItemId,
        DateTime created,
        DateTime modified)
    {
        Id = id;
        ProductId = productId;
        BackgroundColor = backgroundColor;
        OutletId = outletId;
        MenuTreeItemId = menuTreeItemId;
        Created = created;
        Modified = modified;
    }

    private TenantUserProductFavouriteModel() { }

    [ProtoMember(1)]
    public Guid Id { get; private set; }

    [ProtoMember(2)]
    public Guid ProductId { get; private set; }

    [ProtoMember(3)]
    public string BackgroundColor { get; private set; }

    [ProtoMember(4)]
    public Guid OutletId { get; private set; }

    [ProtoMember(5)]
    public Guid MenuTreeItemId { get; private set; }

    [ProtoMember(6)]
    public DateTime Created { get; private set; }

    [ProtoMember(7)]
    public DateTime Modified { get; private set; }
}
