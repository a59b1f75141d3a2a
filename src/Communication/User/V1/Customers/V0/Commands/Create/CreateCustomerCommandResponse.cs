/*
 * Reply to customer creation carrying the created CustomerModel under tag 1, with a public setter.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0.Commands.Create
{
    [ProtoContract]
    public class CreateCustomerCommandResponse
    {
        public CreateCustomerCommandResponse(CustomerModel customer)
        {
            Customer = customer;
        }

        private CreateCustomerCommandResponse() { }

        [ProtoMember(1)]
        public CustomerModel Customer { get; set; }
    }
}
