/*
 * One person attached to a matched company, as a protobuf contract holding id, full name, email
 * and phone. The private constructor sets nothing, so any string absent on the wire stays null
 * after deserialization.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V1.Queries.Match;

[ProtoContract]
public sealed class CompanyMatchMember
{
    public CompanyMatchMember(
        Guid id,
        string fullName,
        string email,
        string phoneNumber)
    {
        Id = id;
        FullName = fullName;
        Email = email;
        PhoneNumber = phoneNumber;
    }

    // Required for Protobuf deserialization
    private CompanyMatchMember()
    {
    }

    [ProtoMember(1)] public Guid Id { get; private set; }
    [ProtoMember(2)] public string FullName { get; private set; }
    [ProtoMember(3)] public string Email { get; private set; }
    [ProtoMember(4)] public string PhoneNumber { get; private set; }
}
