/*
 * A customer's membership in a guest group within one tenant, nested in the Customer message's
 * GuestGroups list.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Users.Customers;

/// <summary>
/// Represents a guest's membership in a guest group for a specific tenant.
/// </summary>
[ProtoBuf.ProtoContract]
public class CustomerGuestGroup
{
	public CustomerGuestGroup(
		Guid id,
		DateTime created,
		DateTime modified,
		Guid tenantId,
		Guid guestGroupId
	)
	{
		Id = id;
		Created = created;
		Modified = modified;
		TenantId = tenantId;
		GuestGroupId = guestGroupId;
	}

	public CustomerGuestGroup()
	{
	}

	[ProtoBuf.ProtoMember(1)]
	public Guid Id { get; set; }

	[ProtoBuf.ProtoMember(2)]
	public DateTime Created { get; set; }

	[ProtoBuf.ProtoMember(3)]
	public DateTime Modified { get; set; }

	/// <summary>
	/// Customer.GetTenantIds collects this value, together with the TenantId of each sale record,
	/// into the distinct set of tenants that a customer update goes to.
	/// </summary>
	[ProtoBuf.ProtoMember(4)]
	public Guid TenantId { get; set; }

	[ProtoBuf.ProtoMember(5)]
	public Guid GuestGroupId { get; set; }
}
