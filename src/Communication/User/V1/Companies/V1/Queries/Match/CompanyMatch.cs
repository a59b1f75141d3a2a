/*
 * One company returned by a company match, carried as a protobuf contract with its contact
 * details, approval status, optional guest group, the keys it matched on and its members. Both
 * constructors leave MatchedOn and Members as non-null lists, so readers can enumerate them
 * without a null check.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V1.Queries.Match;

[ProtoContract]
public sealed class CompanyMatch
{
    public CompanyMatch(
        Guid id,
        string name,
        string businessNumber,
        string city,
        string phoneNumber,
        string emailDomain,
        CompanyApprovalStatuses status,
        Guid? guestGroupId,
        List<CompanyMatchKeys> matchedOn,
        List<CompanyMatchMember> members)
    {
        Id = id;
        Name = name;
        BusinessNumber = businessNumber;
        City = city;
        PhoneNumber = phoneNumber;
        EmailDomain = emailDomain;
        Status = status;
        GuestGroupId = guestGroupId;
        // A null argument becomes an empty list. For example, passing null for matchedOn yields a
        // MatchedOn.Count of 0.
        MatchedOn = matchedOn ?? [];
        Members = members ?? [];
    }

    // Required for Protobuf deserialization
    private CompanyMatch()
    {
        // Starting with empty lists keeps both properties non-null after deserialization, even
        // when a message carries no entries for fields 9 or 10.
        MatchedOn = [];
        Members = [];
    }

    [ProtoMember(1)] public Guid Id { get; private set; }
    [ProtoMember(2)] public string Name { get; private set; }
    [ProtoMember(3)] public string BusinessNumber { get; private set; }
    [ProtoMember(4)] public string City { get; private set; }
    [ProtoMember(5)] public string PhoneNumber { get; private set; }
    [ProtoMember(6)] public string EmailDomain { get; private set; }
    [ProtoMember(7)] public CompanyApprovalStatuses Status { get; private set; }
    /// <summary>
    /// Null when the company has no guest group; the type allows it, unlike Id.
    /// </summary>
    [ProtoMember(8)] public Guid? GuestGroupId { get; private set; }
    [ProtoMember(9)] public List<CompanyMatchKeys> MatchedOn { get; private set; }
    [ProtoMember(10)] public List<CompanyMatchMember> Members { get; private set; }
}
