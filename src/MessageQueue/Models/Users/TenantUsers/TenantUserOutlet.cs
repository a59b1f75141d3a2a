namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Users.TenantUsers;

/// <summary>
/// Links a tenant user to one outlet. OutletId is nullable, so a row can exist without a specific
/// outlet.
/// </summary>
public class TenantUserOutlet
{
	/// <summary>
	/// Is used only for deserialization from JSON (MQ).
	/// </summary>
	/// <param name="id"></param>
	/// <param name="outletId"></param>
	/// <param name="created"></param>
	/// <param name="modified"></param>
	public TenantUserOutlet(Guid id,
		Guid? outletId,
		DateTime created,
		DateTime modified)
	{
		Id = id;
		OutletId = outletId;
		Created = created;
		Modified = modified;
	}

	public TenantUserOutlet()
	{
	}

	public Guid Id { get; set; }

	public Guid? OutletId { get; set; }

	public DateTime Created { get; set; }

	public DateTime Modified { get; set; }
}
