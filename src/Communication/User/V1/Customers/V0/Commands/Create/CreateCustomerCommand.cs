/*
 * Protobuf-net command to create a customer. It carries name, email, language code and phone as
 * plain strings, plus an optional sale source. A flag asks for authentication to be created as
 * well. Nothing is validated, and the public setters let callers change values after construction.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0.Commands.Create
{
    [ProtoContract]
    public class CreateCustomerCommand
    {
        public CreateCustomerCommand(string firstName, string lastName, string email, string languageCode, string telephoneNumber, Guid? saleSourceId, bool createAuthentication)
        {
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            LanguageCode = languageCode;
            TelephoneNumber = telephoneNumber;
            SaleSourceId = saleSourceId;
            CreateAuthentication = createAuthentication;
        }

        private CreateCustomerCommand() { }

        [ProtoMember(1)]
        public string FirstName { get; set; }

        [ProtoMember(2)]
        public string LastName { get; set; }

        [ProtoMember(3)]
        public string Email { get; set; }

        [ProtoMember(4)]
        public string LanguageCode { get; set; }

        [ProtoMember(5)]
        public string TelephoneNumber { get; set; }

        /// <summary>
        /// Null means no sale source; a Guid identifies one.
        /// </summary>
        [ProtoMember(6)]
        public Guid? SaleSourceId { get; set; }

        [ProtoMember(7)]
        public bool CreateAuthentication { get; set; }
    }
}
