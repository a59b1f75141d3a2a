/*
 * Nested contracts for tenant-user commands. One pairs an authentication type with its value, and
 * the other pairs a permission group with an optional outlet.
 */
using Weltetor.Wildcat.Shared.Authentication.Enums;
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.TenantUsers.V0.Commands;

[ProtoContract]
public class AuthenticationModel
{
    public AuthenticationModel(
        AuthenticationTypes authenticationType,
        string authentication)
    {
        AuthenticationType = authenticationType;
        Authentication = authentication;
    }

    private AuthenticationModel() { }

    [ProtoMember(1)]
    public AuthenticationTypes AuthenticationType { get; private set; }

    [ProtoMember(2)]
    public string Authentication { get; private set; }
}

[ProtoContract]
public class PermissionModel
{
    public PermissionModel(
        Guid? outletId,
        Guid permissionGroupId)
    {
        OutletId = outletId;
        PermissionGroupId = permissionGroupId;
    }

    private PermissionModel() { }

    /// <summary>
    /// Unlike AuthenticationModel, these setters are public, so other code can change the values
    /// after construction.
    /// </summary>
    [ProtoMember(1)]
    public Guid? OutletId { get; set; }

    [ProtoMember(2)]
    public Guid PermissionGroupId { get; set; }
}
