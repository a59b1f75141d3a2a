/*
 * Records a product group being attached to one outlet, together with the group's name, optional
 * account and voucher tracking setting at that moment. Json.NET uses the annotated constructor and
 * protobuf-net the private parameterless one, setting members by the field numbers shown.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.ProductGroups;

[ProtoContract]
public class ProductGroupAddedToOutletAuditLogEvent : IProductGroupAuditLogEvent
{
	[Newtonsoft.Json.JsonConstructor]
	public ProductGroupAddedToOutletAuditLogEvent(Guid productGroupId,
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

	private ProductGroupAddedToOutletAuditLogEvent()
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

	/// <summary>
	/// Unlike the other members, SourceModified has a public setter, so code holding an instance
	/// can overwrite it after construction or deserialization.
	/// </summary>
	[ProtoMember(8)]
	public DateTime SourceModified { get; set; }
	
	public Version GetDtoVersion() => new(1, 1);
}
