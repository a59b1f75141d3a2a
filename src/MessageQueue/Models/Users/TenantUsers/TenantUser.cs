/*
 * Message-queue DTO for a user within one tenant. It bundles identity links, contact and
 * integration fields with four child collections: authentications, outlets, permission groups and
 * product favourites. JSON readers fill it through the full constructor, while protobuf uses the
 * empty constructor and public setters. The constructor stores each collection reference as
 * passed, so the DTO shares those collections with the caller.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Users.TenantUsers;

[ProtoBuf.ProtoContract]
public class TenantUser : IMessageQueueDto
{
	/// <summary>
	/// Is used only for deserialization from JSON (MQ).
	/// </summary>
	/// <param name="id"></param>
	/// <param name="tenantId"></param>
	/// <param name="created"></param>
	/// <param name="modified"></param>
	/// <param name="identityUserId"></param>
	/// <param name="email"></param>
	/// <param name="name"></param>
	/// <param name="socialSecurityNumber"></param>
	/// <param name="receiveBroadcastEmails"></param>
	/// <param name="isSystemUser"></param>
	/// <param name="integrationId"></param>
	/// <param name="integrationType"></param>
	/// <param name="disabled"></param>
	/// <param name="deleted"></param>
	/// <param name="authentications"></param>
	/// <param name="outlets"></param>
	/// <param name="permissionGroups"></param>
	/// <param name="productFavourites"></param>
	/// <param name="isTenantAdmin"></param>
	public TenantUser(
		Guid id,
		Guid tenantId,
		DateTime created,
		DateTime modified,
		Guid? identityUserId,
		EmailAddress email,
		PersonalName name,
		string? socialSecurityNumber,
		bool receiveBroadcastEmails,
		bool isSystemUser,
		Guid? integrationId,
		IntegrationTypes? integrationType,
		DateTime? disabled,
		DateTime? deleted,
		IReadOnlyCollection<TenantUserAuthentication> authentications,
		IReadOnlyCollection<TenantUserOutlet> outlets,
		IReadOnlyCollection<TenantUserPermissionGroup> permissionGroups,
		IReadOnlyCollection<TenantUserProductFavourite> productFavourites,
		bool isTenantAdmin
	)
	{
		Id = id;
		TenantId = tenantId;
		Created = created;
		Modified = modified;
		// May be null, so a tenant user can be sent without an identity-user link. Unlike Customer
		// and AdminUser, this type does not implement IUser.
		IdentityUserId = identityUserId;
		Email = email;
		Name = name;
		SocialSecurityNumber = socialSecurityNumber;
		ReceiveBroadcastEmails = receiveBroadcastEmails;
		IsSystemUser = isSystemUser;
		// IntegrationId and IntegrationType are both nullable and set independently, and nothing
		// here requires them to be set together.
		IntegrationId = integrationId;
		IntegrationType = integrationType;
		Disabled = disabled;
		Deleted = deleted;
		Authentications = authentications;
		Outlets = outlets;
		PermissionGroups = permissionGroups;
		ProductFavourites = productFavourites;
		// IsTenantAdmin is the last constructor parameter but uses protobuf tag 15, ahead of the
		// collections at 16 to 19. Tags, not parameter order, define the wire layout.
		IsTenantAdmin = isTenantAdmin;
	}

	public TenantUser()
	{
	}

	[ProtoBuf.ProtoMember(1)]
	public Guid Id { get; set; }

	[ProtoBuf.ProtoMember(2)]
	public Guid TenantId { get; set; }

	[ProtoBuf.ProtoMember(3)]
	public DateTime Created { get; set; }

	[ProtoBuf.ProtoMember(4)]
	public DateTime Modified { get; set; }

	[ProtoBuf.ProtoMember(5)]
	public Guid? IdentityUserId { get; set; }

	[ProtoBuf.ProtoMember(6)]
	public EmailAddress Email { get; set; }

	[ProtoBuf.ProtoMember(7)]
	public PersonalName Name { get; set; }

	[ProtoBuf.ProtoMember(8)]
	public string? SocialSecurityNumber { get; set; }

	[ProtoBuf.ProtoMember(9)]
	public bool ReceiveBroadcastEmails { get; set; }

	[ProtoBuf.ProtoMember(10)]
	public bool IsSystemUser { get; set; }

	[ProtoBuf.ProtoMember(11)]
	public Guid? IntegrationId { get; set; }

	[ProtoBuf.ProtoMember(12)]
	public IntegrationTypes? IntegrationType { get; set; }

	[ProtoBuf.ProtoMember(13)]
	public DateTime? Disabled { get; set; }

	/// <summary>
	/// Disabled and Deleted are timestamps rather than flags, and null means that state has not
	/// been set.
	/// </summary>
	[ProtoBuf.ProtoMember(14)]
	public DateTime? Deleted { get; set; }

	[ProtoBuf.ProtoMember(15)]
	public bool IsTenantAdmin { get; set; }

	/// <summary>
	/// Typed as IReadOnlyCollection, so consumers cannot add or remove items through this
	/// interface, though the setter can replace the whole collection.
	/// </summary>
	[ProtoBuf.ProtoMember(16)]
	public IReadOnlyCollection<TenantUserAuthentication> Authentications { get; set; }

	[ProtoBuf.ProtoMember(17)]
	public IReadOnlyCollection<TenantUserOutlet> Outlets { get; set; }

	[ProtoBuf.ProtoMember(18)]
	public IReadOnlyCollection<TenantUserPermissionGroup> PermissionGroups { get; set; }

	[ProtoBuf.ProtoMember(19)]
	public IReadOnlyCollection<TenantUserProductFavourite> ProductFavourites { get; set; }

	/// <summary>
	/// 2.0 adds Contact to the tenant user.
	/// 2.1 removes contacts on TenantUser.cs
	/// 2.2 removes contactId's
	/// 2.3 adds null check. No requirement of protobuf models
	/// </summary>
	/// <returns></returns>
	public Version GetDtoVersion()
	{
		// Returns 2.3, the latest entry in the version list above.
		return new Version(2, 3);
	}
}
