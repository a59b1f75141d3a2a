/*
 * Records a product moving between product groups, storing the old and new group names as text
 * rather than group ids, along with the product's name and a list of outlet ids. Json.NET builds
 * it through the annotated constructor and protobuf-net through the private parameterless one.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Products;

[ProtoContract]
public class ProductProductGroupUpdatedAuditLogEvent : IAuditLogEvent
{
	[Newtonsoft.Json.JsonConstructor]
	public ProductProductGroupUpdatedAuditLogEvent(Guid productId,
												   Guid tenantId,
												   string productName,
												   string oldProductGroupName,
												   string newProductGroupName,
												   IReadOnlyCollection<Guid> outletIds,
												   AuditLogMetadata auditLogMetadata,
												   DateTime sourceModified)
	{
		ProductId = productId;
		TenantId = tenantId;
		ProductName = productName;
		OldProductGroupName = oldProductGroupName;
		NewProductGroupName = newProductGroupName;
		OutletIds = outletIds;
		AuditLogMetadata = auditLogMetadata;
		SourceModified = sourceModified;
	}

	private ProductProductGroupUpdatedAuditLogEvent()
	{
	}

	[ProtoMember(1)]
	public Guid ProductId { get; private set; }

	[ProtoMember(2)]
	public Guid TenantId { get; private set; }

	[ProtoMember(3)]
	public string ProductName { get; private set; }

	/// <summary>
	/// Both group names are plain strings, so nothing in the types stops callers from swapping
	/// them; the constructor's old-then-new order must be kept. Fields 4 and 5 keep that split on
	/// the wire.
	/// </summary>
	[ProtoMember(4)]
	public string OldProductGroupName { get; private set; }

	[ProtoMember(5)]
	public string NewProductGroupName { get; private set; }

	[ProtoMember(6)]
	public IReadOnlyCollection<Guid> OutletIds { get; private set; }

	[ProtoMember(7)]
	public AuditLogMetadata AuditLogMetadata { get; private set; }

	[ProtoMember(8)]
	public DateTime SourceModified { get; set; }

	public Version GetDtoVersion() => new(1, 0);
}
