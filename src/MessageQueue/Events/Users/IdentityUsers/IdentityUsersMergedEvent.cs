/*
 * Announces that identity users sharing one email were merged into a canonical identity user. It
 * also carries the optional canonical customer and the IDs of the identity users and customers
 * that were deleted. It is at version 1.0 with no sub-versions.
 */
using Weltetor.Wildcat.Shared.MessageQueue.Models.Users.Customers;
using Weltetor.Wildcat.Shared.MessageQueue.Models.Users.IdentityUsers;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Users.IdentityUsers;

[ProtoContract]
public class IdentityUsersMergedEvent : BaseEvent
{
    public IdentityUsersMergedEvent(string email, IdentityUser canonicalIdentityUser, List<Guid> deletedIdentityUserIds, Customer? canonicalCustomer, List<Guid> deletedCustomerIds)
    {
        Email = email;
        CanonicalIdentityUser = canonicalIdentityUser;
        // A null ID list becomes an empty one, so consumers can iterate both deleted-ID lists
        // without null checks when the event is built through this constructor.
        DeletedIdentityUserIds = deletedIdentityUserIds ?? [];
        CanonicalCustomer = canonicalCustomer;
        DeletedCustomerIds = deletedCustomerIds ?? [];
    }

    public IdentityUsersMergedEvent()
    {
    }

    [ProtoMember(1)]
    public string Email { get; set; }

    [ProtoMember(2)]
    public IdentityUser CanonicalIdentityUser { get; set; }

    [ProtoMember(3)]
    public List<Guid> DeletedIdentityUserIds { get; set; }

    [ProtoMember(4)]
    public Customer? CanonicalCustomer { get; set; }

    [ProtoMember(5)]
    public List<Guid> DeletedCustomerIds { get; set; }

    public override Version GetDtoVersion() => new(1, 0);
    protected override IEnumerable<Version> GetSubVersions() => [];
}
