/*
 * Records a product being removed from one outlet, keeping its name both as a single string and as
 * a LocalizedString value. Json.NET builds it through the annotated constructor, and protobuf-net
 * through the private parameterless one, setting members by field number.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Products;

[ProtoContract]
public class ProductRemovedFromOutletAuditLogEvent : IAuditLogEvent
{
	[Newtonsoft.Json.JsonConstructor]
	public ProductRemovedFromOutletAuditLogEvent(Guid productId,
												 Guid tenantId,
												 Guid outletId,
												 string productName,
												 LocalizedString localizedProductNames,
												 AuditLogMetadata auditLogMetadata,
												 DateTime sourceModified)
	{
		ProductId = productId;
		TenantId = tenantId;
		OutletId = outletId;
		ProductName = productName;
		LocalizedProductNames = localizedProductNames;
		AuditLogMetadata = auditLogMetadata;
		SourceModified = sourceModified;
	}

	private ProductRemovedFromOutletAuditLogEvent()
	{
	}

	[ProtoMember(1)]
	public Guid ProductId { get; private set; }

	[ProtoMember(2)]
	public Guid TenantId { get; private set; }

	[ProtoMember(3)]
	public Guid OutletId { get; private set; }

	[ProtoMember(4)]
	public string ProductName { get; private set; }

	[ProtoMember(5)]
	public LocalizedString LocalizedProductNames { get; private set; }

	[ProtoMember(6)]
	public AuditLogMetadata AuditLogMetadata { get; private set; }

	[ProtoMember(7)]
	public DateTime SourceModified { get; set; }

	/// <summary>
	/// Returns a new Version 1.0 on each call, the same as the product's group-change event, while
	/// every product group event shown reports 1.1 or 1.2.
	/// </summary>
	public Version GetDtoVersion() => new(1, 0);
}
