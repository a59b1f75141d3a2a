/*
 * Reply to a company match query. Both constructors keep the list of matched companies non-null,
 * and it is empty when null or nothing is given.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V1.Queries.Match;

[ProtoContract]
public sealed class MatchCompaniesQueryResponse
{
    public MatchCompaniesQueryResponse(List<CompanyMatch> companies)
    {
        Companies = companies ?? [];
    }

    // Required for Protobuf deserialization
    private MatchCompaniesQueryResponse()
    {
        Companies = [];
    }

    [ProtoMember(1)]
    public List<CompanyMatch> Companies { get; private set; }
}
