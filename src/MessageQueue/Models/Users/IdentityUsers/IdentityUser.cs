using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Models.Users;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Users.IdentityUsers;

/// <summary>
/// Login identity shared across tenants. The same person can be referenced from TenantUser,
/// Customer and AdminUser through their IdentityUserId.
/// </summary>
[ProtoBuf.ProtoContract]
public class IdentityUser : IMessageQueueDto, IUser
{
	/// <summary>
	/// Is used only for deserialization from JSON (MQ).
	/// </summary>
	/// <param name="id"></param>
	/// <param name="created"></param>
	/// <param name="modified"></param>
	/// <param name="name"></param>
	/// <param name="email"></param>
	/// <param name="emailVerified"></param>
	/// <param name="deleted"></param>
	/// <param name="disabled"></param>
	/// <param name="tokenExpiryTime"></param>
	/// <param name="authentications"></param>
	public IdentityUser(
		Guid id,
		DateTime created,
		DateTime modified,
		PersonalName name,
		EmailAddress email,
		bool emailVerified,
		DateTime? deleted,
		DateTime? disabled,
		string? verificationToken,
		DateTime? tokenExpiryTime,
		List<IdentityUserAuthentication> authentications
	)
	{
		// VerificationToken is assigned last, but that has no effect: each property is set
		// independently.
		Id = id;
		Created = created;
		Modified = modified;
		Name = name;
		Email = email;
		EmailVerified = emailVerified;
		Deleted = deleted;
		Disabled = disabled;
		TokenExpiryTime = tokenExpiryTime;
		Authentications = authentications;
		VerificationToken = verificationToken;
	}

	public IdentityUser()
	{
	}

	[ProtoBuf.ProtoMember(1)]
	public Guid Id { get; set; }

	[ProtoBuf.ProtoMember(2)]
	public DateTime Created { get; set; }

	[ProtoBuf.ProtoMember(3)]
	public DateTime Modified { get; set; }

	[ProtoBuf.ProtoMember(4)]
	public PersonalName Name { get; set; }

	[ProtoBuf.ProtoMember(5)]
	public EmailAddress Email { get; set; }

	[ProtoBuf.ProtoMember(6)]
	public bool EmailVerified { get; set; }

	[ProtoBuf.ProtoMember(7)]
	public DateTime? Deleted { get; set; }

	[ProtoBuf.ProtoMember(8)]
	public DateTime? Disabled { get; set; }

	/// <summary>
	/// Tag 9 holds the authentications and tag 10 the expiry, which is not the constructor's order.
	/// Keep the numbers rather than the source order when editing.
	/// </summary>
	[ProtoBuf.ProtoMember(9)]
	public List<IdentityUserAuthentication> Authentications { get; set; }

	[ProtoBuf.ProtoMember(10)]
	public DateTime? TokenExpiryTime { get; set; }

	[ProtoBuf.ProtoMember(11)]
	public string? VerificationToken { get; set; }

	#region IUser Implementation
	/// <summary>
	/// IUser needs an IdentityUserId, and for an identity that value is its own Id. It is derived,
	/// so both serializers skip it to avoid sending the same value twice.
	/// </summary>
	[JsonIgnore]
	[ProtoBuf.ProtoIgnore]
	public Guid IdentityUserId => Id;
	#endregion

	/// <summary>
	/// 1.1 - IsTenantAdmin removed
	/// 1.2 - Add Default TenantUser properties
	/// 1.3 - adds null check. No requirement of protobuf model
	/// 1.4 - adds name, removes first and last name
	/// </summary>
	/// <returns></returns>
	public Version GetDtoVersion()
	{
		// Raise this value together with the history above whenever the contract changes.
		return new Version(1, 4);
	}
}
