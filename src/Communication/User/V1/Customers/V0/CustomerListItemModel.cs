/*
 * Carries one customer's profile and account flags as a protobuf-net message. It is built either
 * through the full constructor or by the serializer, which uses the private empty constructor and
 * then sets each property by its fixed field number.
 */
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0;

[ProtoContract]
public class CustomerListItemModel
{
    public CustomerListItemModel(
        Guid id,
        Guid identityUserId,
        string firstName,
        string lastName,
        string email,
        DateTime dateOfBirth,
        GenderTypes gender,
        string telephoneNumber,
        bool isDeleted,
        bool isDisabled,
        string languageCode,
        DateTime created,
        DateTime modified)
    {
        Id = id;
        IdentityUserId = identityUserId;
        FirstName = firstName;
        LastName = lastName;
        Email = email;
        DateOfBirth = dateOfBirth;
        Gender = gender;
        TelephoneNumber = telephoneNumber;
        IsDeleted = isDeleted;
        IsDisabled = isDisabled;
        LanguageCode = languageCode;
        Created = created;
        Modified = modified;
    }

    /// <summary>
    /// Gives the serializer a parameterless constructor to create the object before filling its
    /// members; being private, it makes other code supply every value through the full constructor.
    /// </summary>
    private CustomerListItemModel()
    {

    }

    /// <summary>
    /// Field numbers 1 to 13 identify values on the wire, so renumbering or reusing one stops
    /// messages written with the old numbers from reading back correctly.
    /// </summary>
    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public Guid IdentityUserId { get; set; }

    [ProtoMember(3)]
    public string FirstName { get; set; } = default!;

    [ProtoMember(4)]
    public string LastName { get; set; } = default!;

    [ProtoMember(5)]
    public string Email { get; set; } = default!;

    [ProtoMember(6)]
    public DateTime DateOfBirth { get; set; }

    [ProtoMember(7)]
    public GenderTypes Gender { get; set; }

    [ProtoMember(8)]
    public string TelephoneNumber { get; set; } = default!;

    [ProtoMember(9)]
    public bool IsDeleted { get; set; }

    [ProtoMember(10)]
    public bool IsDisabled { get; set; }

    /// <summary>
    /// The only nullable string: the constructor takes a non-null value, but a message without
    /// field 11 leaves it null.
    /// </summary>
    [ProtoMember(11)]
    public string? LanguageCode { get; set; }

    [ProtoMember(12)]
    public DateTime Created { get; set; }

    [ProtoMember(13)]
    public DateTime Modified { get; set; }
}
