/*
 * Groups the optional parts of a customer's identity and contact details. Any of them may be null,
 * and the copy and the components keep those nulls.
 */
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

/// <summary>
/// The customer of a sale as given at checkout.
/// </summary>
[ProtoContract]
public class CustomerInfo : ValueObject<CustomerInfo>
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public CustomerInfo(Guid? customerId, PersonalName? name, EmailAddress? email, TelephoneNumber? phone)
    {
        CustomerId = customerId;
        Name = name;
        Email = email;
        Phone = phone;
    }

    private CustomerInfo()
    {
    }

    [ProtoMember(1)] public Guid? CustomerId { get; private set; }
    [ProtoMember(2)] public PersonalName? Name { get; private set; }
    [ProtoMember(3)] public EmailAddress? Email { get; private set; }
    [ProtoMember(4)] public TelephoneNumber? Phone { get; private set; }

    /// <summary>
    /// The nested value objects are copied through their own CopyOf, so the copy shares no mutable
    /// parts with the original. The id is a value type and needs no copying.
    /// </summary>
    public override CustomerInfo CopyOf() => new(CustomerId, Name?.CopyOf(), Email?.CopyOf(), Phone?.CopyOf());

    /// <summary>
    /// Null parts are yielded as they are, so a customer with no email has a different component
    /// list from one with an email.
    /// </summary>
    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return CustomerId;
        yield return Name;
        yield return Email;
        yield return Phone;
    }
}
