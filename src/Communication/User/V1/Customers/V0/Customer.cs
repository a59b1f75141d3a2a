/*
 * Protobuf contracts that describe a customer: the customer record with its addresses, messaging
 * providers, all-time sale data and guest-group assignments, plus a sale summary per order format.
 * Each class has a public constructor for building values and a private parameterless one.
 * protobuf-net uses the private constructor to create an empty instance before it fills members by
 * tag. The ProtoMember numbers are the wire tags, so every side that shares these contracts must
 * keep them unchanged. Renaming a property leaves the wire format alone, but renumbering or
 * reusing a tag changes how existing messages decode.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0;

/// <summary>
/// Public setters let protobuf-net assign each member directly after it has used the private
/// constructor.
/// </summary>
[ProtoContract]
public class CustomerModel
{
    /// <summary>
    /// Lists are stored by reference, so the caller's list instance becomes the model's list. A
    /// null argument leaves that property null.
    /// </summary>
    public CustomerModel(
        Guid id,
        DateTime created,
        Guid identityUserId,
        string firstName,
        string lastName,
        string email,
        DateTime dateOfBirth,
        GenderTypes gender,
        string telephoneNumber,
        string languageCode,
        bool isDeleted,
        bool isDisabled,
        List<CustomerAddressModel> addresses,
        List<CustomerMessagingProviderModel> messagingProviders,
        List<CustomerSaleAllTimeModel> saleAllTime,
        List<CustomerGuestGroupModel> guestGroups)
    {
        Id = id;
        Created = created;
        IdentityUserId = identityUserId;
        FirstName = firstName;
        LastName = lastName;
        Email = email;
        DateOfBirth = dateOfBirth;
        Gender = gender;
        TelephoneNumber = telephoneNumber;
        LanguageCode = languageCode;
        IsDeleted = isDeleted;
        IsDisabled = isDisabled;
        Addresses = addresses;
        MessagingProviders = messagingProviders;
        SaleAllTime = saleAllTime;
        GuestGroups = guestGroups;
    }

    /// <summary>
    /// protobuf-net uses this constructor to create an empty instance during deserialization,
    /// before members are assigned by tag.
    /// </summary>
    private CustomerModel() { }

    [ProtoMember(1)]
    public Guid Id { get; set; }
    [ProtoMember(2)]
    public DateTime Created { get; set; }
    [ProtoMember(3)]
    public Guid IdentityUserId { get; set; }
    [ProtoMember(4)]
    public string FirstName { get; set; }
    [ProtoMember(5)]
    public string LastName { get; set; }
    [ProtoMember(6)]
    public string Email { get; set; }
    /// <summary>
    /// DateOfBirth is a non-nullable DateTime. When tag 7 is absent from a message, it stays at
    /// default(DateTime) instead of becoming null.
    /// </summary>
    [ProtoMember(7)]
    public DateTime DateOfBirth { get; set; }
    [ProtoMember(8)]
    public GenderTypes Gender { get; set; }
    [ProtoMember(9)]
    public string TelephoneNumber { get; set; }
    [ProtoMember(10)]
    public string LanguageCode { get; set; }
    [ProtoMember(11)]
    public bool IsDeleted { get; set; }
    [ProtoMember(12)]
    public bool IsDisabled { get; set; }
    /// <summary>
    /// protobuf writes lists as repeated fields, and an empty list writes nothing. Because the
    /// private constructor does not create these lists, a receiver can see null where the sender
    /// had an empty list.
    /// </summary>
    [ProtoMember(13)]
    public List<CustomerAddressModel> Addresses { get; set; }
    [ProtoMember(14)]
    public List<CustomerMessagingProviderModel> MessagingProviders { get; set; }
    [ProtoMember(15)]
    public List<CustomerSaleAllTimeModel> SaleAllTime { get; set; }
    [ProtoMember(16)]
    public List<CustomerGuestGroupModel> GuestGroups { get; set; }
}

/// <summary>
/// One address of a customer. Location is a nested model carried under tag 9, and Note and the
/// other text fields are strings passed through as given.
/// </summary>
[ProtoContract]
public class CustomerAddressModel
{
    public CustomerAddressModel(
        Guid id,
        AddressTypes addressType,
        string title,
        string street,
        string zipCode,
        string city,
        string state,
        string country,
        LocationModel location,
        string note)
    {
        Id = id;
        AddressType = addressType;
        Title = title;
        Street = street;
        ZipCode = zipCode;
        City = city;
        State = state;
        Country = country;
        Location = location;
        Note = note;
    }

    private CustomerAddressModel() { }

    [ProtoMember(1)]
    public Guid Id { get; set; }
    [ProtoMember(2)]
    public AddressTypes AddressType { get; set; }
    [ProtoMember(3)]
    public string Title { get; set; }
    [ProtoMember(4)]
    public string Street { get; set; }
    [ProtoMember(5)]
    public string ZipCode { get; set; }
    [ProtoMember(6)]
    public string City { get; set; }
    [ProtoMember(7)]
    public string State { get; set; }
    [ProtoMember(8)]
    public string Country { get; set; }
    [ProtoMember(9)]
    public LocationModel Location { get; set; }
    [ProtoMember(10)]
    public string Note { get; set; }
}

/// <summary>
/// Link between a customer and a messaging provider. The Type enum is referenced through the
/// Models.Users.Customers namespace rather than the imported Enums namespace.
/// </summary>
[ProtoContract]
public class CustomerMessagingProviderModel
{
    public CustomerMessagingProviderModel(
        Guid id,
        DateTime created,
        string externalIdentifier,
        string appId,
        Models.Users.Customers.MessagingProviderTypes type)
    {
        Id = id;
        Created = created;
        ExternalIdentifier = externalIdentifier;
        AppId = appId;
        Type = type;
    }

    private CustomerMessagingProviderModel() { }

    [ProtoMember(1)]
    public Guid Id { get; set; }
    [ProtoMember(2)]
    public DateTime Created { get; set; }
    [ProtoMember(3)]
    public string ExternalIdentifier { get; set; }
    [ProtoMember(4)]
    public string AppId { get; set; }
    [ProtoMember(5)]
    public Models.Users.Customers.MessagingProviderTypes Type { get; set; }
}

/// <summary>
/// Sale figures grouped by order format. OrderCount is a plain count and TotalAmount a Money value
/// object carried as a nested member under tag 3.
/// </summary>
[ProtoContract]
public class CustomerOrderFormatSaleModel
{
    public CustomerOrderFormatSaleModel(
        OrderFormats orderFormat,
        int orderCount,
        Money totalAmount)
    {
        OrderFormat = orderFormat;
        OrderCount = orderCount;
        TotalAmount = totalAmount;
    }

    private CustomerOrderFormatSaleModel() { }

    [ProtoMember(1)]
    public OrderFormats OrderFormat { get; set; }

    [ProtoMember(2)]
    public int OrderCount { get; set; }

    [ProtoMember(3)]
    public Money TotalAmount { get; set; }
}

/// <summary>
/// Assignment of a customer to a guest group within a tenant. Unlike the other models here, its
/// properties can only be set by the constructor or by deserialization.
/// </summary>
[ProtoContract]
public class CustomerGuestGroupModel
{
    public CustomerGuestGroupModel(
        Guid tenantId,
        Guid guestGroupId)
    {
        TenantId = tenantId;
        GuestGroupId = guestGroupId;
    }
    private CustomerGuestGroupModel()
    {
    }

    /// <summary>
    /// These properties have no setter; protobuf-net fills them through their backing fields when it
    /// deserializes through the private constructor.
    /// </summary>
    [ProtoMember(1)]
    public Guid TenantId { get; }
    [ProtoMember(2)]
    public Guid GuestGroupId { get; }
}
