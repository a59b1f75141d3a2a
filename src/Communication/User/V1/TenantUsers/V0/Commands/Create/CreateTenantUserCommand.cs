/*
 * Request contract for creating a tenant user. It carries the user's name, e-mail, password, SSN
 * and broadcast preference, the login authentications, the permission assignments and an optional
 * integration link. Code outside the class builds it only through the full constructor.
 * protobuf-net rebuilds it through the private constructor and the private setters, so other code
 * can read the members but not change them.
 */
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.TenantUsers.V0.Commands.Create;

[ProtoContract]
public class CreateTenantUserCommand
{
    /// <summary>
    /// Both lists are kept by reference. IntegrationId and IntegrationType are each nullable, and
    /// nothing here requires them to be set together.
    /// </summary>
    public CreateTenantUserCommand(
        Guid tenantId,
        string firstName,
        string lastName,
        string email,
        string password,
        string ssn,
        bool receiveBroadcastEmails,
        List<PermissionModel> permissions,
        List<AuthenticationModel> authentications,
        Guid? integrationId,
        IntegrationTypes? integrationType)
    {
        TenantId = tenantId;
        FirstName = firstName;
        LastName = lastName;
        Email = email;
        Password = password;
        SSN = ssn;
        ReceiveBroadcastEmails = receiveBroadcastEmails;
        Permissions = permissions;
        Authentications = authentications;
        IntegrationId = integrationId;
        IntegrationType = integrationType;
    }

    private CreateTenantUserCommand() { }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; }
    [ProtoMember(2)]
    public string FirstName { get; private set; }
    [ProtoMember(3)]
    public string LastName { get; private set; }
    [ProtoMember(4)]
    public string Email { get; private set; }
    [ProtoMember(5)]
    public string Password { get; private set; }
    [ProtoMember(6)]
    public string SSN { get; private set; }
    [ProtoMember(7)]
    public bool ReceiveBroadcastEmails { get; private set; }
    [ProtoMember(8)]
    public List<PermissionModel> Permissions { get; private set; }
    [ProtoMember(9)]
    public List<AuthenticationModel> Authentications { get; private set; }
    /// <summary>
    /// Tags 10 and 11 are nullable, so a message without them decodes as null rather than
    /// Guid.Empty or the enum's zero value.
    /// </summary>
    [ProtoMember(10)]
    public Guid? IntegrationId { get; private set; }
    [ProtoMember(11)]
    public IntegrationTypes? IntegrationType { get; private set; }
}
