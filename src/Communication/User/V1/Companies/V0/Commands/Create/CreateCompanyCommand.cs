/*
 * Protobuf-net command to create a company under a tenant. It carries the company's name, business
 * number, invoice email, address, country and contact data. It also carries an optional
 * integration and a duplicates flag. Its constructor assigns every value without checks. The
 * setters are private, so instances are fixed once built or deserialized.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V0.Commands.Create
{
    [ProtoContract]
    public class CreateCompanyCommand
    {
        /// <summary>
        /// CompanyIntegration defaults to null and AllowDuplicates to false; CompanyReference and
        /// GLN are stored as given even though the parameters are typed non-nullable.
        /// </summary>
        public CreateCompanyCommand(Guid tenantId, string name, string businessNumber, Shared.ValueObjects.EmailAddress invoiceEmail, Shared.ValueObjects.GeneralAddress companyAddress, string countryCode, string emailDomain, string phoneNumber, string companyReference, string gLN, CompanyIntegrationModel? companyIntegration = null, bool allowDuplicates = false)
        {
            TenantId = tenantId;
            Name = name;
            BusinessNumber = businessNumber;
            InvoiceEmail = invoiceEmail;
            CompanyAddress = companyAddress;
            CountryCode = countryCode;
            EmailDomain = emailDomain;
            PhoneNumber = phoneNumber;
            CompanyReference = companyReference;
            GLN = gLN;

            CompanyIntegration = companyIntegration;
            AllowDuplicates = allowDuplicates;
        }

        private CreateCompanyCommand() { }

        /// <summary>
        /// On the wire, tag numbers define each member, not declaration order; CompanyReference and
        /// GLN take 12 and 13 after the integration fields.
        /// </summary>
        [ProtoMember(1)]
        public Guid TenantId { get; private set; }

        [ProtoMember(2)]
        public string Name { get; private set; }

        [ProtoMember(3)]
        public string BusinessNumber { get; private set; }

        [ProtoMember(4)]
        public Shared.ValueObjects.EmailAddress InvoiceEmail { get; private set; }

        [ProtoMember(5)]
        public Shared.ValueObjects.GeneralAddress CompanyAddress { get; private set; }

        [ProtoMember(6)]
        public string CountryCode { get; private set; }

        [ProtoMember(7)]
        public string EmailDomain { get; private set; }

        [ProtoMember(8)]
        public string PhoneNumber { get; private set; }

        // Integration to create with company
        [ProtoMember(10)]
        public CompanyIntegrationModel? CompanyIntegration { get; private set; }

        /// <summary>
        /// A false value is the default, so leaving it unset and sending false look the same on the
        /// wire.
        /// </summary>
        [ProtoMember(11)]
        public bool AllowDuplicates { get; private set; }

        [ProtoMember(12)]
        public string? CompanyReference { get; private set; }

        [ProtoMember(13)]
        public string? GLN { get; private set; }
    }
}
