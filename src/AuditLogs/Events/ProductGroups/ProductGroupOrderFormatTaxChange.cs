/*
 * Describes how a product group's tax id moved from an old value to a new one for one set of order
 * formats, as an element of the product group update event's tax change list.
 */
using ProtoBuf;
using System;
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.ProductGroups;

[ProtoContract]
public class ProductGroupOrderFormatTaxChange
{
	[Newtonsoft.Json.JsonConstructor]
	[JsonConstructor]
	public ProductGroupOrderFormatTaxChange(OrderFormats orderFormats, Guid? oldTaxId, Guid? newTaxId)
	{
		OrderFormats = orderFormats;
		OldTaxId = oldTaxId;
		NewTaxId = newTaxId;
	}

	private ProductGroupOrderFormatTaxChange()
	{
		//Used for protobuf deserialization.
	}

	[ProtoMember(1)]
	public OrderFormats OrderFormats { get; private set; }

	[ProtoMember(2)]
	public Guid? OldTaxId { get; private set; }

	[ProtoMember(3)]
	public Guid? NewTaxId { get; private set; }
}
