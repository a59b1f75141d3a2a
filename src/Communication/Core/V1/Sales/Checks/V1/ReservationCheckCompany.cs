/*
 * Describes the company attached to a reservation check: name, organisation number, contact
 * details and invoice reference as strings, optional company and company-member ids, a link state
 * enum, and whether an invoice is requested. It travels inside UpdateReservationCheckCommand as
 * the optional Company.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1;

[ProtoContract]
public class ReservationCheckCompany
{
    public ReservationCheckCompany(
        string companyName,
        string companyOrgNo,
        string contactName,
        string contactEmail,
        string contactPhone,
        string invoiceReference,
        Guid? coreCompanyId,
        Guid? coreCompanyMemberId,
        Enums.ReservationCompanyLinkStates companyLinkState,
        bool invoiceRequested)
    {
        CompanyName = companyName;
        CompanyOrgNo = companyOrgNo;
        ContactName = contactName;
        ContactEmail = contactEmail;
        ContactPhone = contactPhone;
        InvoiceReference = invoiceReference;
        CoreCompanyId = coreCompanyId;
        CoreCompanyMemberId = coreCompanyMemberId;
        CompanyLinkState = companyLinkState;
        InvoiceRequested = invoiceRequested;
    }

    /// <summary>
    /// protobuf-net creates the object through this constructor when reading a nested company, then
    /// fills its ten tagged members.
    /// </summary>
    private ReservationCheckCompany()
    {
    }

    [ProtoMember(1)]
    public string CompanyName { get; private set; }

    [ProtoMember(2)]
    public string CompanyOrgNo { get; private set; }

    [ProtoMember(3)]
    public string ContactName { get; private set; }

    [ProtoMember(4)]
    public string ContactEmail { get; private set; }

    [ProtoMember(5)]
    public string ContactPhone { get; private set; }

    [ProtoMember(6)]
    public string InvoiceReference { get; private set; }

    /// <summary>
    /// Both ids are nullable and are not checked against CompanyLinkState in this class; the
    /// constructor stores whatever combination it is given.
    /// </summary>
    [ProtoMember(7)]
    public Guid? CoreCompanyId { get; private set; }

    [ProtoMember(8)]
    public Guid? CoreCompanyMemberId { get; private set; }

    [ProtoMember(9)]
    public Enums.ReservationCompanyLinkStates CompanyLinkState { get; private set; }

    [ProtoMember(10)]
    public bool InvoiceRequested { get; private set; }
}
