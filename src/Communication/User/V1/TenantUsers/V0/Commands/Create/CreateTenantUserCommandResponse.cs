/*
 * Reply to the create-tenant-user command, holding the resulting TenantUserModel under a single
 * protobuf tag.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.TenantUsers.V0.Commands.Create;

[ProtoContract]
public class CreateTenantUserCommandResponse
{
    public CreateTenantUserCommandResponse(TenantUserModel tenantUser)
    {
        TenantUser = tenantUser;
    }

    private CreateTenantUserCommandResponse() { }

    [ProtoMember(1)]
    public TenantUserModel TenantUser { get; private set; }

}
