/*
 * One address of a customer, carried in the Customer message's Addresses list rather than sent on
 * its own, so it has no version method of its own. JSON uses the full constructor and protobuf the
 * empty one.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Users.Customers;

[ProtoBuf.ProtoContract]
public  class CustomerAddress
{ 
	/// <summary>
	/// Is used only for deserialization from JSON (MQ).
	/// </summary>
	/// <param name="id"></param>
	/// <param name="created"></param>
	/// <param name="modified"></param>
	/// <param name="addressType"></param>
	/// <param name="title"></param>
	/// <param name="address"></param>
	/// <param name="note"></param>
	public CustomerAddress(
		Guid id,
		DateTime created,
		DateTime modified,
		AddressTypes addressType,
		string title,
		Address address,
		string? note
	)
	{
		Id = id;
		Created = created;
		Modified = modified;
		AddressType = addressType;
		Title = title;
		Address = address;
		Note = note;
	}

	public CustomerAddress()
	{
	}

	[ProtoBuf.ProtoMember(1)]
	public Guid Id { get; set; }

	[ProtoBuf.ProtoMember(2)]
	public DateTime Created { get; set; }

	[ProtoBuf.ProtoMember(3)]
	public DateTime Modified { get; set; }

	[ProtoBuf.ProtoMember(4)]
	public AddressTypes AddressType { get; set; }

	[ProtoBuf.ProtoMember(5)]
	public string Title { get; set; }

	[ProtoBuf.ProtoMember(6)]
	public Address Address { get; set; }

	/// <summary>
	/// Only Note is nullable here. Title and Address are expected from the sender, but neither
	/// constructor checks them.
	/// </summary>
	[ProtoBuf.ProtoMember(7)]
	public string? Note { get; set; }
}
