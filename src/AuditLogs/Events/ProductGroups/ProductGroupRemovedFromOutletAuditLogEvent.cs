/*
 * Records a product group being detached from one outlet, using the same members and field numbers
 * as the added-to-outlet event: the name, optional account and voucher tracking as they were.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.ProductGroups;

[ProtoContract]
public class ProductGroupRemovedFromOutletAuditLogEvent : IProductGroupAuditLogEvent
{
	/// <summary>
	/// Json.NET selects this constructor and matches its parameters to properties by name.
	/// protobuf-net bypasses it, using the private parameterless constructor and then assigning
	/// each property by field number.
	/// </summary>
	[Newtonsoft.Json.JsonConstructor]
	public ProductGroupRemovedFromOutletAuditLogEvent(Guid productGroupId,
													  Guid outletId,
													  Guid tenantId,
													  string name,
													  Guid? accountId,
													  VoucherTracking voucherTracking,
													  AuditLogMetadata auditLogMetadata,
													  DateTime sourceModified)
	{
		ProductGroupId = productGroupId;
		OutletId = outletId;
		TenantId = tenantId;
		Name = name;
		AccountId = accountId;
		VoucherTracking = voucherTracking;
		AuditLogMetadata = auditLogMetadata;
		SourceModified = sourceModified;
	}

	private ProductGroupRemovedFromOutletAuditLogEvent()
	{
	}

	[ProtoMember(1)]
	public Guid ProductGroupId { get; private set; }

	[ProtoMember(2)]
	public Guid OutletId { get; private set; }

	[ProtoMember(3)]
	public Guid TenantId { get; private set; }

	[ProtoMember(4)]
	public string Name { get; private set; }

	[ProtoMember(5)]
	public Guid? AccountId { get; private set; }

	[ProtoMember(6)]
	public VoucherTracking VoucherTracking { get; private set; }

	[ProtoMember(7)]
	public AuditLogMetadata AuditLogMetadata { get; private set; }

	[ProtoMember(8)]
	public DateTime SourceModified { get; set; }

	public Version GetDtoVersion() => new(1, 1);
}
