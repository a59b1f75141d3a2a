/*
 * Holds the company summary embedded in MemberCompanyDetail; Newtonsoft.Json builds it through the
 * marked constructor.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Companies.MemberCompanyDetails;

public class MemberCompany
{
    [JsonConstructor]
    public MemberCompany(Guid id, Guid tenantId, string tenantName, string name, string businessNumber, EmailAddress invoiceEmail, GeneralAddress invoiceAddress, Guid? originatingOutletId, string defaultInvoiceReferenceNote, CompanyApprovalStatuses status)
    {
        Id = id;
        TenantId = tenantId;
        TenantName = tenantName;
        Name = name;
        BusinessNumber = businessNumber;
        InvoiceEmail = invoiceEmail;
        InvoiceAddress = invoiceAddress;
        OriginatingOutletId = originatingOutletId;
        DefaultInvoiceReferenceNote = defaultInvoiceReferenceNote;
        Status = status;
    }

    private MemberCompany() { }

    public Guid Id { get; }
    public Guid TenantId { get; }
    /// <summary>
    /// TenantName does not exist on Company; the MemberCompanyDetail view merges it in from the
    /// Tenant collection.
    /// </summary>
    public string TenantName { get; }
    public string Name { get; }
    public string BusinessNumber { get; }
    public EmailAddress InvoiceEmail { get; }
    /// <summary>
    /// A single address rather than Company's list. The view fills it from the first company
    /// address whose AddressType is 1 and leaves it absent when none matches.
    /// </summary>
    public GeneralAddress InvoiceAddress { get; }
    public Guid? OriginatingOutletId { get; }
    public string DefaultInvoiceReferenceNote { get; }
    public CompanyApprovalStatuses Status { get; }
}
