/*
 * Protobuf reply holding one optional tenant user under field 1, which may be null.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.TenantUsers.V0.Queries.GetActive;

[ProtoContract]
public class GetActiveTenantUserQueryResponse
{
    public GetActiveTenantUserQueryResponse(TenantUserModel? tenantUser)
    {
        TenantUser = tenantUser;
    }

    private GetActiveTenantUserQueryResponse()
    {
    }

    /// <summary>
    /// The private setter leaves assignment to the constructor and the deserializer.
    /// </summary>
    [ProtoMember(1)]
    public TenantUserModel? TenantUser { get; private set; }
}
