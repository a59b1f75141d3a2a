/*
 * Protobuf-net view of a company. It holds an optional id, name, business number, invoice address
 * and invoice email. The email here is a plain string, whereas CreateCompanyCommand takes an
 * EmailAddress value object.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V0
{
    [ProtoContract]
    public class CompanyModel
    {
        public CompanyModel(Guid? companyId, string companyName, string businessNumber, GeneralAddress invoiceAddress, string invoiceEmail)
        {
            // CompanyId is nullable, so a model may carry company data without an identifier.
            CompanyId = companyId;
            CompanyName = companyName;
            BusinessNumber = businessNumber;
            InvoiceAddress = invoiceAddress;
            InvoiceEmail = invoiceEmail;
        }

        private CompanyModel() { }

        [ProtoMember(1)]
        public Guid? CompanyId { get; private set; }

        [ProtoMember(2)]
        public string CompanyName { get; private set; }

        [ProtoMember(3)]
        public string BusinessNumber { get; private set; }

        [ProtoMember(4)]
        public GeneralAddress InvoiceAddress { get; private set; }

        [ProtoMember(5)]
        public string InvoiceEmail { get; private set; }
    }
}
