using Weltetor.Wildcat.Shared.Authentication.Enums;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Users.TenantUsers;

/// <summary>
/// One login method attached to a tenant user. The class carries no protobuf attributes of its own,
/// so it is filled through the constructor when read from JSON.
/// </summary>
public class TenantUserAuthentication
{
	/// <summary>
	/// Is used only for deserialization from JSON (MQ).
	/// </summary>
	/// <param name="id"></param>
	/// <param name="authenticationType"></param>
	/// <param name="authentication"></param>
	/// <param name="created"></param>
	/// <param name="modified"></param>
	public TenantUserAuthentication(
		Guid id, 
		AuthenticationTypes authenticationType, 
		string authentication,
		DateTime created,
		DateTime modified
	)
	{
		Id = id;
		AuthenticationType = authenticationType;
		Authentication = authentication;
		Created = created;
		Modified = modified;
	}

	public TenantUserAuthentication()
	{
	}

	public Guid Id { get; set; }

	public  AuthenticationTypes AuthenticationType { get; set; }

	/// <summary>
	/// The meaning of this string depends on AuthenticationType.
	/// </summary>
	public string Authentication { get; set; }

	public DateTime Created { get; set; }

	public DateTime Modified { get; set; }
}
