/*
 * Carries a sale's company billing details as a protobuf-net message, with the address nested as a
 * GeneralAddressModel.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales;

[ProtoContract]
public class CompanyInfoModel
{
    public CompanyInfoModel(
        Guid? companyId,
        string companyName,
        string companyBusinessNumber,
        GeneralAddressModel address,
        string contactPersonName,
        string invoiceEmail,
        Guid? memberId,
        string memberName)
    {
        CompanyId = companyId;
        CompanyName = companyName;
        CompanyBusinessNumber = companyBusinessNumber;
        Address = address;
        InvoiceEmail = invoiceEmail;
        MemberId = memberId;
        MemberName = memberName;
    }

    /// <summary>
    /// Lets protobuf-net create an instance before it fills the members from the wire; being
    /// private, it keeps other callers on the public constructor.
    /// </summary>
    private CompanyInfoModel() { }

    /// <summary>
    /// Member numbers are the wire tags, so renumbering breaks compatibility with peers built on
    /// the old numbers.
    /// </summary>
    [ProtoMember(1)]
    public Guid? CompanyId { get; set; }
    [ProtoMember(2)]
    public string CompanyName { get; set; }
    [ProtoMember(3)]
    public string CompanyBusinessNumber { get; set; }
    [ProtoMember(4)]
    public GeneralAddressModel Address { get; set; }
    [ProtoMember(5)]
    public string InvoiceEmail { get; set; }
    [ProtoMember(6)]
    public Guid? MemberId { get; private set; }
    [ProtoMember(7)]
    public string MemberName { get; private set; }
}
