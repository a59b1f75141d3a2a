/*
 * A product shortcut that a tenant user keeps for one outlet, pinned to a menu tree item with a
 * background colour and carried in TenantUser.ProductFavourites.
 */
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Users.TenantUsers;

[ProtoBuf.ProtoContract]
public class TenantUserProductFavourite : IMessageQueueDto
{
	public TenantUserProductFavourite(Guid id, Guid productId, string backgroundColor, Guid outletId, Guid menuTreeItemId, DateTime created, DateTime modified)
	{
		Id = id;
		ProductId = productId;
		BackgroundColor = backgroundColor;
		OutletId = outletId;
		MenuTreeItemId = menuTreeItemId;
		Created = created;
		Modified = modified;
	}

	public TenantUserProductFavourite()
	{
	}

	[ProtoBuf.ProtoMember(1)]
	public Guid Id { get; set; }

	[ProtoBuf.ProtoMember(2)]
	public Guid ProductId { get; set; }

	/// <summary>
	/// Stored as given, with no colour format checked here. It is the only reference-type member,
	/// so it is the only one that can arrive null.
	/// </summary>
	[ProtoBuf.ProtoMember(3)]
	public string BackgroundColor { get; set; }

	[ProtoBuf.ProtoMember(4)]
	public Guid OutletId { get; set; }

	[ProtoBuf.ProtoMember(5)]
	public Guid MenuTreeItemId { get; set; }

	[ProtoBuf.ProtoMember(6)]
	public DateTime Created { get; set; }

	[ProtoBuf.ProtoMember(7)]
	public DateTime Modified { get; set; }
}
