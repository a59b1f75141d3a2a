/*
 * Protobuf request carrying a tenant ID and tenant user ID under field numbers 1 and 2.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.TenantUsers.V0.Queries.GetActive;

[ProtoContract]
public class GetActiveTenantUserQuery
{
    public GetActiveTenantUserQuery(Guid tenantId, Guid tenantUserId)
    {
        TenantId = tenantId;
        TenantUserId = tenantUserId;
    }

    /// <summary>
    /// Private parameterless constructor for protobuf-net deserialization.
    /// </summary>
    private GetActiveTenantUserQuery()
    {
    }

    [ProtoMember(1)]
    public Guid TenantId { get; set; }
    [ProtoMember(2)]
    public Guid TenantUserId { get; set; }
}
