/*
 * Bundles a company's identity, address, invoice email and member details, and both constructors
 * leave Address and InvoiceEmail non-null. Unknown is an instance made by the private constructor.
 * CopyOf compares against Unknown to decide whether to return a fresh Unknown or deep-copy the
 * nested address and email.
 */
using ProtoBuf;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class CompanyInfo : ValueObject<CompanyInfo>
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public CompanyInfo(Guid? companyId, string? companyName, string? companyBusinessNumber, GeneralAddress address,
        EmailAddress invoiceEmail, Guid? memberId, string? memberName)
    {
        CompanyId = companyId;
        CompanyName = companyName;
        CompanyBusinessNumber = companyBusinessNumber;
        // A null address is rejected, whereas a null invoice email is replaced by
        // EmailAddress.Unknown.
        Address = address ?? throw new ArgumentNullException(nameof(address));
        InvoiceEmail = invoiceEmail ?? EmailAddress.Unknown;
        MemberId = memberId;
        MemberName = memberName;
    }
    /// <summary>
    /// Starting from the Unknown values keeps Address and InvoiceEmail non-null whenever this
    /// constructor is used, including by Unknown.
    /// </summary>
    private CompanyInfo()
    {
        Address = GeneralAddress.Unknown;
        InvoiceEmail = EmailAddress.Unknown;
    }
    public static CompanyInfo Unknown => new();

    [ProtoMember(tag: 1)] public Guid? CompanyId { get; private set; }
    [ProtoMember(tag: 2)] public string? CompanyName { get; private set; }
    [ProtoMember(tag: 3)] public string? CompanyBusinessNumber { get; private set; }
    [ProtoMember(tag: 4)] public GeneralAddress Address { get; private set; }
    [ProtoMember(tag: 5)] public EmailAddress InvoiceEmail { get; private set; }
    [ProtoMember(tag: 6)] public Guid? MemberId { get; private set; }
    [ProtoMember(tag: 7)] public string? MemberName { get; private set; }
    /// <summary>
    /// Unknown allocates on each access, so this compares against one fresh instance and returns
    /// another.
    /// </summary>
    public override CompanyInfo CopyOf() =>
        Equals(Unknown) ? Unknown : new(CompanyId, CompanyName, CompanyBusinessNumber, Address.CopyOf(),
            InvoiceEmail.CopyOf(), MemberId, MemberName);

    protected override IEnumerable<object?> GetEqualityComponents()
    {
        yield return CompanyId;
        yield return CompanyName;
        yield return CompanyBusinessNumber;
        yield return Address;
        yield return InvoiceEmail;
        yield return MemberId;
        yield return MemberName;
    }
}
