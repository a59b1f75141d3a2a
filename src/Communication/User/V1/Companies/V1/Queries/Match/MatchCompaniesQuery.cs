/*
 * Request for a tenant-scoped company match in which business number, name, email domain and phone
 * are each optional and null by default, with a cap on how many results to return.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V1.Queries.Match;

[ProtoContract]
public sealed class MatchCompaniesQuery
{
    public MatchCompaniesQuery(
        Guid tenantId,
        string? businessNumber = null,
        string? name = null,
        string? emailDomain = null,
        string? phone = null,
        int limit = 5)
    {
        TenantId = tenantId;
        BusinessNumber = businessNumber;
        Name = name;
        EmailDomain = emailDomain;
        Phone = phone;
        // Limit defaults to 5 in this constructor. An instance built by deserialization without
        // field 6 has a Limit of 0, because the private constructor sets nothing.
        Limit = limit;
    }

    // Required for Protobuf deserialization
    private MatchCompaniesQuery()
    {
    }

    [ProtoMember(1)] public Guid TenantId { get; private set; }
    [ProtoMember(2)] public string? BusinessNumber { get; private set; }
    [ProtoMember(3)] public string? Name { get; private set; }
    [ProtoMember(4)] public string? EmailDomain { get; private set; }
    [ProtoMember(5)] public string? Phone { get; private set; }
    [ProtoMember(6)] public int Limit { get; private set; }
}
