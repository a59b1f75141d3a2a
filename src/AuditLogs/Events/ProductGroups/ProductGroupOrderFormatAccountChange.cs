/*
 * Describes how a product group's account id changed from an old value to a new one for one set of
 * order formats, and serves as an element of the product group update event's account change list.
 */
using ProtoBuf;
using System;
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.ProductGroups;

[ProtoContract]
public class ProductGroupOrderFormatAccountChange
{
	/// <summary>
	/// Both Json.NET and System.Text.Json use this constructor, matching its parameters to
	/// properties by name.
	/// </summary>
	[Newtonsoft.Json.JsonConstructor]
	[JsonConstructor]
	public ProductGroupOrderFormatAccountChange(OrderFormats orderFormats, Guid? oldAccountId, Guid? newAccountId)
	{
		OrderFormats = orderFormats;
		OldAccountId = oldAccountId;
		NewAccountId = newAccountId;
	}

	private ProductGroupOrderFormatAccountChange()
	{
		//Used for protobuf deserialization.
	}

	[ProtoMember(1)]
	public OrderFormats OrderFormats { get; private set; }

	[ProtoMember(2)]
	public Guid? OldAccountId { get; private set; }
	
	[ProtoMember(3)]
	public Guid? NewAccountId { get; private set; }
}
