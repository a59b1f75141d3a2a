/*
 * Records the deletion of a product group and carries its name and outlet ids alongside its id.
 * Json.NET builds it through the annotated constructor and protobuf-net through the private
 * parameterless one.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.ProductGroups;

[ProtoContract]
public class ProductGroupDeletedAuditLogEvent : IProductGroupAuditLogEvent
{
	[Newtonsoft.Json.JsonConstructor]
	public ProductGroupDeletedAuditLogEvent(Guid productGroupId,
											Guid tenantId,
											string name,
											IReadOnlyCollection<Guid> outletIds, 
											AuditLogMetadata auditLogMetadata,
											DateTime sourceModified)
	{
		ProductGroupId = productGroupId;
		TenantId = tenantId;
		Name = name;
		OutletIds = outletIds;
		AuditLogMetadata = auditLogMetadata;
		SourceModified = sourceModified;
	}

	private ProductGroupDeletedAuditLogEvent()
	{
	}

	[ProtoMember(1)]
	public Guid ProductGroupId { get; private set; }

	[ProtoMember(2)]
	public Guid TenantId { get; private set; }

	[ProtoMember(3)]
	public string Name { get; private set; }

	/// <summary>
	/// The constructor stores the caller's collection reference without copying it, so later
	/// changes made to that collection show through this event.
	/// </summary>
	[ProtoMember(4)]
	public IReadOnlyCollection<Guid> OutletIds { get; private set; }

	[ProtoMember(5)]
	public AuditLogMetadata AuditLogMetadata { get; private set; }

	[ProtoMember(6)]
	public DateTime SourceModified { get; set; }

	public Version GetDtoVersion() => new(1, 1);
}
