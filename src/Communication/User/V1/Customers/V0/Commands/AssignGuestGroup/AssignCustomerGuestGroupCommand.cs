/*
 * Protobuf-net command assigning one customer to a guest group within a tenant. All three ids are
 * required Guids with public setters, and nothing is validated.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0.Commands.AssignGuestGroup
{
    [ProtoContract]
    public class AssignCustomerGuestGroupCommand
    {
        public AssignCustomerGuestGroupCommand(Guid tenantId, Guid customerId, Guid guestGroupId)
        {
            TenantId = tenantId;
            CustomerId = customerId;
            GuestGroupId = guestGroupId;
        }

        private AssignCustomerGuestGroupCommand() { }

        [ProtoMember(1)]
        public Guid TenantId { get; set; }

        [ProtoMember(2)]
        public Guid CustomerId { get; set; }

        [ProtoMember(3)]
        public Guid GuestGroupId { get; set; }
    }
}
