/*
 * Carries the tenant, company and member ids that pick out one company member, serialised with
 * protobuf-net under field numbers 1 to 3.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V1.Queries.Member;

[ProtoContract]
public sealed class CompanyMemberQuery
{
    public CompanyMemberQuery(Guid tenantId, Guid companyId, Guid memberId)
    {
        TenantId = tenantId;
        CompanyId = companyId;
        MemberId = memberId;
    }

    /// <summary>
    /// Lets protobuf-net create an empty instance and then fill the private setters.
    /// </summary>
    private CompanyMemberQuery()
    {
    }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; }

    [ProtoMember(2)]
    public Guid CompanyId { get; private set; }

    [ProtoMember(3)]
    public Guid MemberId { get; private set; }
}
