using Weltetor.Wildcat.Shared.Authentication.Enums;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Users.IdentityUsers;

/// <summary>
/// One external login provider account belonging to an identity. The pairing of Provider and
/// ProviderUserId identifies the user at that provider.
/// </summary>
public class IdentityUserAuthentication
{

	/// <summary>
	/// Is used only for deserialization from JSON (MQ).
	/// </summary>
	/// <param name="id"></param>
	/// <param name="provider"></param>
	/// <param name="providerUserId"></param>
	/// <param name="created"></param>
	/// <param name="modified"></param>
	public IdentityUserAuthentication(Guid id, AuthenticationProviders provider, string providerUserId, DateTime created, DateTime modified)
	{
		Id = id;
		Provider = provider;
		ProviderUserId = providerUserId;
		Created = created;
		Modified = modified;
	}

	public IdentityUserAuthentication()
	{
	}

	public Guid Id { get; set; }
	public AuthenticationProviders Provider { get; set; }
	public string ProviderUserId { get; set; }
	public DateTime Created { get; set; }
	public DateTime Modified { get; set; }
}
