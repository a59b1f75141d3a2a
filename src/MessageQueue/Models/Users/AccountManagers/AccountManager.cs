/*
 * Message-queue DTO that links a seller to an optional admin user. Newtonsoft.Json builds it
 * through the marked constructor and protobuf-net through the private empty one. The private
 * setters keep values fixed after either path.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Users.AccountManagers;

[ProtoBuf.ProtoContract]
public class AccountManager : IMessageQueueDto
{
	[JsonConstructor]
	public AccountManager(
		Guid id,
		DateTime created,
		DateTime modified,
		Guid sellerId,
		Guid? adminUserId
	)
	{
		Id = id;
		Created = created;
		Modified = modified;
		SellerId = sellerId;
		AdminUserId = adminUserId;
	}
	private AccountManager()
	{
	}

	[ProtoBuf.ProtoMember(1)]
	public Guid Id { get; private set; }

	[ProtoBuf.ProtoMember(2)]
	public DateTime Created { get; private set; }

	[ProtoBuf.ProtoMember(3)]
	public DateTime Modified { get; private set; }

	[ProtoBuf.ProtoMember(4)]
	public Guid SellerId { get; private set; }

	[ProtoBuf.ProtoMember(5)]
	public Guid? AdminUserId { get; private set; }

	/// <summary>
	/// Reports payload version 1.1 for this DTO.
	/// </summary>
	public Version GetDtoVersion()
	{
		return new Version(1, 1);
	}
}
