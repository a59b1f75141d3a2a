/*
 * Message-queue DTO for an admin user. JSON readers build it through the full constructor, while
 * protobuf uses the public empty constructor and public setters. Every value is copied in as
 * given, with no checks, so the nullable Deleted and Disabled stay null for an active account.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Models.Users;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Users.Admins;

[ProtoBuf.ProtoContract]
public class AdminUser : IMessageQueueDto, IUser
{ 
	/// <summary>
	/// Is used only for deserialization from JSON (MQ).
	/// </summary>
	/// <param name="id"></param>
	/// <param name="identityUserId"></param>
	/// <param name="email"></param>
	/// <param name="name"></param>
	/// <param name="role"></param>
	/// <param name="created"></param>
	/// <param name="deleted"></param>
	/// <param name="disabled"></param>
	public AdminUser(
		Guid id,
		Guid identityUserId,
		EmailAddress email,
		PersonalName name,
		AdminRoles role,
		DateTime created,
		DateTime? deleted,
		DateTime? disabled
	)
	{
		Id = id;
		IdentityUserId = identityUserId;
		Email = email;
		Name = name;
		Role = role;
		Created = created;
		Deleted = deleted;
		Disabled = disabled;
	}

	public AdminUser()
	{
	}

	[ProtoBuf.ProtoMember(1)]
	public Guid Id { get; set; }

	[ProtoBuf.ProtoMember(2)]
	public Guid IdentityUserId { get; set; }

	[ProtoBuf.ProtoMember(3)]
	public EmailAddress Email { get; set; }

	[ProtoBuf.ProtoMember(4)]
	public PersonalName Name { get; set; }

	/// <summary>
	/// The protobuf tags are not in declaration order here: Role is 7, while Created is 5. On the
	/// wire the tag, not the position, identifies each field, so keep the existing numbers when
	/// members are moved or added.
	/// </summary>
	[ProtoBuf.ProtoMember(7)]
	public AdminRoles Role { get; set; }

	[ProtoBuf.ProtoMember(5)]
	public DateTime Created { get; set; }

	[ProtoBuf.ProtoMember(6)]
	public DateTime? Deleted { get; set; }

	[ProtoBuf.ProtoMember(8)]
	public DateTime? Disabled { get; set; }

	/// <summary>
	/// 1.0 - Replaces MessageBox.AdminUsers 
	/// </summary>
	/// <returns></returns>
	public Version GetDtoVersion()
	{
		return new Version(1, 1);
	}
}
