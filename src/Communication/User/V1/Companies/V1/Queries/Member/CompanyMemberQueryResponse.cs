/*
 * Returns one company member's tenant, company and member ids, an optional customer id, the
 * company name, an optional business number and an approval status. Callers cannot change it after
 * construction, and protobuf-net rebuilds it through the private parameterless constructor.
 */
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V1.Queries.Member;

/// <summary>
/// Projection of a company member's data, sourced from the user service.
/// </summary>
[ProtoContract]
public sealed class CompanyMemberQueryResponse
{
    public CompanyMemberQueryResponse(
        Guid tenantId,
        Guid companyId,
        Guid memberId,
        Guid? customerId,
        string companyName,
        string? businessNumber,
        CompanyApprovalStatuses status)
    {
        TenantId = tenantId;
        CompanyId = companyId;
        MemberId = memberId;
        // CustomerId and BusinessNumber may be null, while CompanyName is declared non-null.
        CustomerId = customerId;
        CompanyName = companyName;
        BusinessNumber = businessNumber;
        Status = status;
    }

    private CompanyMemberQueryResponse()
    {
    }

    [ProtoMember(1)]
    public Guid TenantId { get; private set; }

    [ProtoMember(2)]
    public Guid CompanyId { get; private set; }

    [ProtoMember(3)]
    public Guid MemberId { get; private set; }

    [ProtoMember(4)]
    public Guid? CustomerId { get; private set; }

    /// <summary>
    /// The null! initialiser only quiets the nullable warning; a message that lacks field 5 leaves
    /// this property null after deserialisation.
    /// </summary>
    [ProtoMember(5)]
    public string CompanyName { get; private set; } = null!;

    [ProtoMember(6)]
    public string? BusinessNumber { get; private set; }

    /// <summary>
    /// Like any enum under protobuf-net, Status travels as its integer value, and an absent field
    /// reads back as zero.
    /// </summary>
    [ProtoMember(7)]
    public CompanyApprovalStatuses Status { get; private set; }
}
