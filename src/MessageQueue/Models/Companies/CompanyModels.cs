/*
 * Defines the company message sent over the queue, with the address, integration, member and
 * order-format-count records it nests, all as protobuf contracts. A Company holds its child
 * records in lists, so one message carries the whole company graph, and each nested class numbers
 * its own tags from 1. Each class has a constructor that takes the values and a parameterless one
 * for deserializers. The child classes mark the full constructor for Newtonsoft.Json, but Company
 * does not, so that library builds a Company through its parameterless constructor and setters.
 */
using ProtoBuf;
using Newtonsoft.Json;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
 
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Companies;

[ProtoContract]
public class Company : IMessageQueueDto
{
    /// <summary>
    /// Sets each property from its argument. The list arguments are stored as the references
    /// passed, not copied, so the caller and this object share the same list instances.
    /// </summary>
    public Company(Guid tenantId,
                            Guid id,
                            string name,
                            string businessNumber,
                            EmailAddress invoiceEmail,
                            string emailDomain,
                            string defaultInvoiceReferenceNote,
                            string companyReference,
                            Guid? originatingOutletId,
                            IntegrationTypes? originatingIntegrationType,
                            CompanyAddress invoiceAddress,
                            string gln,
                            string countryCode,
                            string phoneNumber,
                            DateTime created,
                            DateTime modified,
                            CompanyApprovalStatuses status,
                            DateTime? deleted,
                            List<CompanyAddress> addresses,
                            List<CompanyMember> members,
                            InvoiceOrderTypes? defaultInvoiceOrderType,
                            bool allowFreeDelivery,
                            long invoiceCount,
                            Money totalSpent,
                            DateTime? lastOrderAt,
                            Guid? guestGroupId,
                            List<CompanyOrderFormatCount> orderFormatCounts)
    {
        TenantId = tenantId;
        Id = id;
        Name = name;
        BusinessNumber = businessNumber;
        InvoiceEmail = invoiceEmail;
        EmailDomain = emailDomain;
        DefaultInvoiceReferenceNote = defaultInvoiceReferenceNote;
        CompanyReference = companyReference;
        OriginatingOutletId = originatingOutletId;
        OriginatingIntegrationType = originatingIntegrationType;
        InvoiceAddress = invoiceAddress;
        GLN = gln;
        CountryCode = countryCode;
        PhoneNumber = phoneNumber;
        Created = created;
        Modified = modified;
        Status = status;
        Deleted = deleted;
        // Integrations is not a constructor argument. It always starts as a new empty list here,
        // so integrations are added after construction.
        Integrations = new();
        Addresses = addresses;
        Members = members;
        DefaultInvoiceOrderType = defaultInvoiceOrderType;
        AllowFreeDelivery = allowFreeDelivery;
        InvoiceCount = invoiceCount;
        TotalSpent = totalSpent;
        LastOrderAt = lastOrderAt;
        GuestGroupId = guestGroupId;
        OrderFormatCounts = orderFormatCounts;
    }

    /// <summary>
    /// Protobuf tags, not property order, identify fields on the wire. Company uses 1 to 29 with 7
    /// unassigned. A new field needs a number not already used, and existing numbers must stay
    /// fixed so that readers of older messages still decode them.
    /// </summary>
    [ProtoMember(1)]
    public Guid TenantId { get; set; }

    [ProtoMember(2)]
    public Guid Id { get; set; }

    [ProtoMember(3)]
    public string Name { get; set; }

    [ProtoMember(4)]
    public string BusinessNumber { get; set; }

    [ProtoMember(5)]
    public EmailAddress InvoiceEmail { get; set; }

    [ProtoMember(6)]
    public string EmailDomain { get; set; }

    /// <summary>
    /// Default för attributet Reference på Invoice API 
    /// </summary>
    [ProtoMember(8)]
    public string DefaultInvoiceReferenceNote { get; set; }

    [ProtoMember(9)]
    public Guid? OriginatingOutletId { get; set; }

    [ProtoMember(10)]
    public IntegrationTypes? OriginatingIntegrationType { get; set; }

    [ProtoMember(11)]
    public CompanyAddress InvoiceAddress { get; set; }

    [ProtoMember(12)]
    public string CountryCode { get; set; }

    [ProtoMember(13)]
    public string PhoneNumber { get; set; }

    [ProtoMember(14)]
    public DateTime Created { get; set; }

    [ProtoMember(15)]
    public DateTime Modified { get; set; }

    [ProtoMember(16)]
    public CompanyApprovalStatuses Status { get; set; }

    [ProtoMember(17)]
    public DateTime? Deleted { get; set; }

    /// <summary>
    /// Skall användas för SwishRef, Zermipop Integration osv. Finns inte längre på CompanyRoot i Invoice
    /// </summary>
    [ProtoMember(18)]
    public List<CompanyIntegration> Integrations { get; set; }
    
    [ProtoMember(19)]
    public List<CompanyAddress> Addresses { get; set; }
    
    [ProtoMember(20)]
    public List<CompanyMember> Members { get; set; }
    
    [ProtoMember(21)]
    public InvoiceOrderTypes? DefaultInvoiceOrderType { get; set; }

    [ProtoMember(22)]
    public string GLN { get; set; }

    /// <summary>
    /// Skall användas för 2-Month Invoice osv (reference som måste matchas på ext. system). Finns inte längre på CompanyRoot i Invoice
    /// </summary>
    [ProtoMember(23)]
    public string CompanyReference { get; set; } // Fortnox ExternCustomerNumber

    [ProtoMember(24)]
    public bool AllowFreeDelivery { get; set; }

    [ProtoMember(25)]
    public long InvoiceCount { get; set; }

    [ProtoMember(26)]
    public Money TotalSpent { get; set; }
    
    [ProtoMember(27)]
    public DateTime? LastOrderAt { get; set; }
    
    [ProtoMember(28)]
    public Guid? GuestGroupId { get; set; }
    
    [ProtoMember(29)]
    public List<CompanyOrderFormatCount> OrderFormatCounts { get; set; }
    
    /// <summary>
    /// Deserializers use this constructor. Unlike the full constructor, it leaves Integrations and
    /// the other lists null, so a message with no entries for a list can arrive with that list null
    /// rather than empty.
    /// </summary>
    public Company()
    {
    }

    /// <summary>
    /// Reports the message shape as version 1.9. The value is a constant in code and is the same
    /// for every instance.
    /// </summary>
    public Version GetDtoVersion() => new(1, 9);
}

[ProtoContract]
public class CompanyAddress
{
    /// <summary>
    /// Newtonsoft.Json calls this constructor instead of the parameterless one and matches each
    /// parameter to a JSON property by name. protobuf-net still goes through the parameterless
    /// constructor and the setters.
    /// </summary>
    [JsonConstructor]
    public CompanyAddress(Guid id, AddressTypes addressType, GeneralAddress address, DateTime created, DateTime modified)
    {
        Id = id;
        AddressType = addressType;
        Address = address;
        Created = created;
        Modified = modified;
    }

    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public AddressTypes AddressType { get; set; }

    [ProtoMember(3)]
    public GeneralAddress Address { get; set; }

    [ProtoMember(4)]
    public DateTime Created { get; set; }

    [ProtoMember(5)]
    public DateTime Modified { get; set; }

    /// <summary>
    /// Leaves Address null and both dates at DateTime.MinValue until a deserializer sets them.
    /// </summary>
    public CompanyAddress()
    {
    }
}

[ProtoContract]
public class CompanyIntegration
{
    /// <summary>
    /// Newtonsoft.Json matches the parameter integrationTypes to the JSON property IntegrationTypes
    /// by name, ignoring case.
    /// </summary>
    [JsonConstructor]
    public CompanyIntegration(Guid id, Guid integrationId, IntegrationTypes integrationTypes, string externalId, DateTime created, DateTime modified)
    {
        Id = id;
        IntegrationId = integrationId;
        IntegrationTypes = integrationTypes;
        ExternalId = externalId;
        Created = created;
        Modified = modified;
    }

    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public Guid IntegrationId { get; set; }

    [ProtoMember(3)]
    public IntegrationTypes IntegrationTypes { get; set; }

    [ProtoMember(4)]
    public string ExternalId { get; set; }

    [ProtoMember(5)]
    public DateTime Created { get; set; }

    [ProtoMember(6)]
    public DateTime Modified { get; set; }

    public CompanyIntegration()
    {
    }
}

[ProtoContract]
public class CompanyMember
{
    /// <summary>
    /// Takes both FullName and the structured Name and sets each from its own argument. Neither is
    /// derived from the other, so keeping them consistent is up to the caller.
    /// </summary>
    [JsonConstructor]
    public CompanyMember(Guid id, string fullName, PersonalName name, string email, string phoneNumber, string department, Guid? identityUserId, Guid? customerId, bool isDeleted, string invitationToken, DateTime? tokenExpiryTime, DateTime created, DateTime modified)
    {
        Id = id;
        FullName = fullName;
        Name = name;
        Email = email;
        PhoneNumber = phoneNumber;
        Department = department;
        IdentityUserId = identityUserId;
        CustomerId = customerId;
        IsDeleted = isDeleted;
        InvitationToken = invitationToken;
        TokenExpiryTime = tokenExpiryTime;
        Created = created;
        Modified = modified;
    }

    [ProtoMember(1)]
    public Guid Id { get; set; }

    /// <summary>
    /// Optional when not showing on Invoice
    /// </summary>
    [ProtoMember(2)]
    public string FullName { get; set; }

    /// <summary>
    /// Personal name if the user must use invoices
    /// </summary>
    [ProtoMember(3)]
    public PersonalName Name { get; set; }

    /// <summary>
    /// If the user want to show the invoice, then it must have an email address (but default from Company)
    /// </summary>
    [ProtoMember(4)]
    public string Email { get; set; }

    [ProtoMember(5)]
    public string PhoneNumber { get; set; }
    
    [ProtoMember(6)]
    public string Department { get; set; }
    
    [ProtoMember(7)]
    public Guid? IdentityUserId { get; set; }
    
    /// <summary>
    /// Can be null at the beginning of creation when called from MemberIdentityCreated in Member domain
    /// </summary>
    [ProtoMember(8)]
    public Guid? CustomerId { get; set; }
    
    /// <summary>
    /// MemberIdentityDeleted was called and flags as if already deleted but will continue until the identity is deleted
    /// </summary>
    [ProtoMember(9)]
    public bool IsDeleted { get; set; }
    
    /// <summary>
    /// Invitation token if the user is invited to the company via email invitation (b2b)
    /// </summary>
    [ProtoMember(10)]
    public string InvitationToken { get; set; }
    
    /// <summary>
    /// Token expiry time if the user is invited to the company via email invitation (b2b)
    /// </summary>
    [ProtoMember(11)]
    public DateTime? TokenExpiryTime { get; set; }

    [ProtoMember(12)]
    public DateTime Created { get; set; }
    
    [ProtoMember(13)]
    public DateTime Modified { get; set; }
    
    public CompanyMember()
    {
    }
}

[ProtoContract]
public class CompanyOrderFormatCount
{
    [JsonConstructor]
    public CompanyOrderFormatCount(OrderFormats orderFormat, long count)
    {
        OrderFormat = orderFormat;
        Count = count;
    }
    
    /// <summary>
    /// Private, so only deserializers reach it, through reflection. Other code must use the public
    /// constructor and supply both the format and the count.
    /// </summary>
    private CompanyOrderFormatCount() { }
    
    [ProtoMember(1)]
    public OrderFormats OrderFormat { get; set; }
    
    /// <summary>
    /// Count is a long, so it matches the width of Company.InvoiceCount.
    /// </summary>
    [ProtoMember(2)]
    public long Count { get; set; }
}
