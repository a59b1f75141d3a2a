/*
 * Empty reply to a guest-group assignment.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.User.V1.Customers.V0.Commands.AssignGuestGroup
{
    [ProtoContract]
    public class AssignCustomerGuestGroupCommandResponse
    {
    }
}
