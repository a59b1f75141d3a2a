/*
 * Models a company within a tenant, with its addresses, integration links, members and order
 * statistics. The two attributes register it for both Redis, where entries expire after 3600
 * seconds (one hour), and MongoDB, each at version 1.7 under the "Company" collection name. Values
 * arrive only through constructors, and ArchiveMetadata is the one settable property.
 * InvoiceAddress is computed on read and kept out of JSON.
 */
using System.Text.Json.Serialization;

using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Companies;

[DatabaseModelProperties(
    database: DatabaseType.Redis,
    Version = "1.7",
    TimeToLiveSeconds = 3600,
    CollectionName = "Company")]
[DatabaseModelProperties(
    database: DatabaseType.MongoDB,
    Version = "1.7",
    CollectionName = "Company")]
public class Company : IArchiveModel
{
    /// <summary>
    /// Used by System.Text.Json to rebuild the object. The lists are stored by reference, not
    /// copied, so later changes to a caller's list show up in this Company.
    /// </summary>
    [JsonConstructor]
    public Company(Guid tenantId, Guid id, string name, string businessNumber, EmailAddress invoiceEmail,
        string emailDomain, string defaultInvoiceReferenceNote, Guid? originatingOutletId, 
        IntegrationTypes? originatingIntegrationType, List<CompanyAddress> addresses, string countryCode, 
        string phoneNumber, DateTime created, DateTime modified, CompanyApprovalStatuses status, bool isDeleted, 
        List<CompanyIntegration> integrations, List<CompanyMember> members, DateTime? deleted, bool allowFreeDelivery, 
        string gLN, string companyReference, InvoiceOrderTypes? defaultInvoiceOrderType, long invoiceCount, 
        Money totalSpent, DateTime? lastOrderedAt, Guid? guestGroupId, List<CompanyOrderFormatCount> orderFormatCounts)
    {
        TenantId = tenantId;
        Id = id;
        Name = name;
        BusinessNumber = businessNumber;
        InvoiceEmail = invoiceEmail;
        EmailDomain = emailDomain;
        DefaultInvoiceReferenceNote = defaultInvoiceReferenceNote;
        OriginatingOutletId = originatingOutletId;
        OriginatingIntegrationType = originatingIntegrationType;
        Addresses = addresses;
        CountryCode = countryCode;
        PhoneNumber = phoneNumber;
        Created = created;
        Modified = modified;
        Status = status;
        IsDeleted = isDeleted;
        Integrations = integrations;
        Members = members;
        Deleted = deleted;
        AllowFreeDelivery = allowFreeDelivery;
        GLN = gLN;
        CompanyReference = companyReference;
        DefaultInvoiceOrderType = defaultInvoiceOrderType;
        InvoiceCount = invoiceCount;
        TotalSpent = totalSpent;
        LastOrderedAt = lastOrderedAt;
        GuestGroupId = guestGroupId;
        OrderFormatCounts = orderFormatCounts;
    }

#pragma warning disable CS8618
    /// <summary>
    /// Leaves all properties at their defaults, so non-nullable strings and lists are null; warning
    /// CS8618 is disabled around it for that reason.
    /// </summary>
    private Company()
#pragma warning restore CS8618
    {
    }

    public Guid TenantId { get; }
    public Guid Id { get; }
    public string Name { get; }
    public string BusinessNumber { get; }
    public EmailAddress InvoiceEmail { get; }
    public string EmailDomain { get; }
    public string DefaultInvoiceReferenceNote { get; }
    public Guid? OriginatingOutletId { get; }
    public IntegrationTypes? OriginatingIntegrationType { get; }
    public List<CompanyAddress> Addresses { get; }
    public string CountryCode { get; }
    public string PhoneNumber { get; }
    public DateTime Created { get; }
    public DateTime Modified { get; }
    public CompanyApprovalStatuses Status { get; }
    public bool IsDeleted { get; }
    public List<CompanyIntegration> Integrations { get; }
    public List<CompanyMember> Members { get; }
    public DateTime? Deleted { get; }
    public bool AllowFreeDelivery { get; }
    public string GLN { get; }
    public string CompanyReference { get; }
    public InvoiceOrderTypes? DefaultInvoiceOrderType { get; }
    public long InvoiceCount { get; }
    public Money TotalSpent { get; }
    public DateTime? LastOrderedAt { get; }
    public Guid? GuestGroupId { get; }
    public List<CompanyOrderFormatCount> OrderFormatCounts { get; }

    /// <summary>
    /// Picks the first address in list order whose type is Work, or null when none matches. If
    /// Addresses is null, as after the private constructor, FirstOrDefault throws
    /// ArgumentNullException. JsonIgnore keeps System.Text.Json from writing it, so it is
    /// recomputed from Addresses on every read.
    /// </summary>
    [JsonIgnore] public CompanyAddress InvoiceAddress => Addresses.FirstOrDefault(a => a.AddressType == AddressTypes.Work);
    
    /// <summary>
    /// The only property with a setter, so it can be filled in after the object is built.
    /// </summary>
    public IArchiveMetadata? ArchiveMetadata { get; set; }
}
