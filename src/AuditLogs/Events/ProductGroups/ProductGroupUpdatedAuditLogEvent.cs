/*
 * Records an update to a product group as a single audit event: the old and new name, tax ids
 * added and removed, tax and account changes per order format, the flexible tax rate flag and the
 * affected outlets. The two change types are protobuf contracts themselves, so protobuf-net writes
 * each list entry as a nested message. Json.NET and System.Text.Json both build the event through
 * the annotated constructor, while protobuf-net uses the private parameterless one.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.ProductGroups;

[ProtoContract]
public class ProductGroupUpdatedAuditLogEvent : IProductGroupAuditLogEvent
{
	[Newtonsoft.Json.JsonConstructor]
	[JsonConstructor]
	public ProductGroupUpdatedAuditLogEvent(
		Guid productGroupId,
		Guid tenantId,
		string oldName,
		string newName,
		ICollection<Guid> addedTaxIds,
		ICollection<Guid> removedTaxIds,
		IReadOnlyCollection<ProductGroupOrderFormatTaxChange> taxChanges,
		IReadOnlyCollection<ProductGroupOrderFormatAccountChange> accountChanges,
		bool hasFlexibleTaxRate,
		IReadOnlyCollection<Guid> outletIds,
		AuditLogMetadata auditLogMetadata,
		DateTime sourceModified)
	{
		ProductGroupId = productGroupId;
		TenantId = tenantId;
		OldName = oldName;
		NewName = newName;
		AddedTaxIds = addedTaxIds;
		RemovedTaxIds = removedTaxIds;
		TaxChanges = taxChanges;
		AccountChanges = accountChanges;
		HasFlexibleTaxRate = hasFlexibleTaxRate;
		OutletIds = outletIds;
		AuditLogMetadata = auditLogMetadata;
		SourceModified = sourceModified;
	}

	private ProductGroupUpdatedAuditLogEvent()
	{
	}

	[ProtoMember(1)]
	public Guid ProductGroupId { get; private set; }

	[ProtoMember(2)]
	public Guid TenantId { get; private set; }

	[ProtoMember(3)]
	public string OldName { get; private set; }

	[ProtoMember(4)]
	public string NewName { get; private set; }

	[ProtoMember(5)]
	public ICollection<Guid> AddedTaxIds { get; private set; }

	[ProtoMember(6)]
	public ICollection<Guid> RemovedTaxIds { get; private set; }

	[ProtoMember(7)]
	public IReadOnlyCollection<Guid> OutletIds { get; private set; }

	[ProtoMember(8)]
	public AuditLogMetadata AuditLogMetadata { get; private set; }

	[ProtoMember(9)]
	public DateTime SourceModified { get; set; }

	/// <summary>
	/// Fields 10 to 12 follow SourceModified at 9 even though the constructor takes them earlier.
	/// The numbers, not the order here or in the constructor, identify each member on the wire.
	/// </summary>
	[ProtoMember(10)]
	public IReadOnlyCollection<ProductGroupOrderFormatTaxChange> TaxChanges { get; private set; }

	[ProtoMember(11)]
	public IReadOnlyCollection<ProductGroupOrderFormatAccountChange> AccountChanges { get; private set; }

	[ProtoMember(12)]
	public bool HasFlexibleTaxRate { get; private set; }

	public Version GetDtoVersion() => new(1, 2);
}
