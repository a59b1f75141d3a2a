namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Users.TenantUsers;

/// <summary>
/// Grants a permission group to a tenant user at one outlet. Unlike TenantUserOutlet, the OutletId
/// here is required, so every grant is scoped to a single outlet.
/// </summary>
public class TenantUserPermissionGroup
{
	/// <summary>
	/// Is used only for deserialization from JSON (MQ).
	/// </summary>
	/// <param name="id"></param>
	/// <param name="permissionGroupId"></param>
	/// <param name="outletId"></param>
	/// <param name="created"></param>
	/// <param name="modified"></param>
	public TenantUserPermissionGroup(Guid id,
		Guid permissionGroupId,
		Guid outletId,
		DateTime created,
		DateTime modified)
	{
		Id = id;
		PermissionGroupId = permissionGroupId;
		OutletId = outletId;
		Created = created;
		Modified = modified;
	}

	public TenantUserPermissionGroup()
	{
	}

	public Guid Id { get; set; }

	public Guid PermissionGroupId { get; set; }

	public Guid OutletId { get; set; }

	public DateTime Created { get; set; }

	public DateTime Modified { get; set; }
}
