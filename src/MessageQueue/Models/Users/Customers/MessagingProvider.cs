/*
 * Link between a customer and an external messaging account, nested in
 * Customer.MessagingProviders. The full constructor serves JSON and the empty one protobuf, and
 * each field is stored as passed.
 */
using Weltetor.Wildcat.Shared.Models.Users.Customers;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Users.Customers;

[ProtoBuf.ProtoContract]
public class MessagingProvider
{
	public MessagingProvider(
		Guid id,
		DateTime created,
		DateTime modified,
		string externalIdentifier,
		string appId,
		MessagingProviderTypes type
	)
	{
		Id = id;
		Created = created;
		Modified = modified;
		ExternalIdentifier = externalIdentifier;
		AppId = appId;
		Type = type;
	}

	public MessagingProvider()
	{
	}

	[ProtoBuf.ProtoMember(1)]
	public Guid Id { get; set; }

	[ProtoBuf.ProtoMember(2)]
	public DateTime Created { get; set; }

	[ProtoBuf.ProtoMember(3)]
	public DateTime Modified { get; set; }

	/// <summary>
	/// ExternalIdentifier and AppId are non-nullable strings, but no code here rejects null or
	/// empty values.
	/// </summary>
	[ProtoBuf.ProtoMember(4)]
	public string ExternalIdentifier { get; set; }

	[ProtoBuf.ProtoMember(5)]
	public string AppId { get; set; }

	[ProtoBuf.ProtoMember(6)]
	public MessagingProviderTypes Type { get; set; }
}
