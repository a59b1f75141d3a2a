/*
 * Records the creation of a product group for a tenant together with a list of outlet ids, in a
 * form that both Json.NET and protobuf-net can rebuild.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.ProductGroups;

[ProtoContract]
public class ProductGroupCreatedAuditLogEvent : IProductGroupAuditLogEvent
{
	[Newtonsoft.Json.JsonConstructor]
	public ProductGroupCreatedAuditLogEvent(Guid productGroupId,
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

	private ProductGroupCreatedAuditLogEvent()
	{
	}

	[ProtoMember(1)]
	public Guid ProductGroupId { get; private set; }

	[ProtoMember(2)]
	public Guid TenantId { get; private set; }

	[ProtoMember(3)]
	public string Name { get; private set; }

	[ProtoMember(4)]
	public AuditLogMetadata AuditLogMetadata { get; private set; }

	[ProtoMember(5)]
	public DateTime SourceModified { get; set; }

	/// <summary>
	/// OutletIds is passed fourth to the constructor but carries field number 6. protobuf-net
	/// orders members by these numbers, not by declaration or parameter order, so new members must
	/// take unused numbers rather than reuse or shift existing ones.
	/// </summary>
	[ProtoMember(6)]
	public IReadOnlyCollection<Guid> OutletIds { get; private set; }

	public Version GetDtoVersion() => new(1, 2);
}
