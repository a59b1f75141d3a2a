/*
 * Records a change to a product group's settings on a single outlet, holding the account id and
 * voucher tracking from before and after the change next to the group's name. Json.NET uses the
 * annotated constructor, and protobuf-net uses the private parameterless one and then sets the
 * numbered members.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.ProductGroups;

[ProtoContract]
public class ProductGroupUpdatedOnOutletAuditLogEvent : IProductGroupAuditLogEvent
{
	/// <summary>
	/// The parameters come as old account, old voucher tracking, new account, new voucher tracking.
	/// The two account ids share a type, as do the two tracking values, so passing them in the
	/// wrong order compiles but records the change reversed.
	/// </summary>
	[Newtonsoft.Json.JsonConstructor]
	public ProductGroupUpdatedOnOutletAuditLogEvent(Guid productGroupId,
													Guid outletId,
													Guid tenantId,
													string name,
													Guid? oldAccountId,
													VoucherTracking oldVoucherTracking,
													Guid? newAccountId,
													VoucherTracking newVoucherTracking,
													AuditLogMetadata auditLogMetadata,
													DateTime sourceModified)
	{
		ProductGroupId = productGroupId;
		OutletId = outletId;
		TenantId = tenantId;
		Name = name;
		OldAccountId = oldAccountId;
		OldVoucherTracking = oldVoucherTracking;
		NewAccountId = newAccountId;
		NewVoucherTracking = newVoucherTracking;
		AuditLogMetadata = auditLogMetadata;
		SourceModified = sourceModified;
	}

	private ProductGroupUpdatedOnOutletAuditLogEvent()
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
	public Guid? OldAccountId { get; private set; }

	[ProtoMember(6)]
	public VoucherTracking OldVoucherTracking { get; private set; }

	[ProtoMember(7)]
	public Guid? NewAccountId { get; private set; }

	[ProtoMember(8)]
	public VoucherTracking NewVoucherTracking { get; private set; }

	[ProtoMember(9)]
	public AuditLogMetadata AuditLogMetadata { get; private set; }

	[ProtoMember(10)]
	public DateTime SourceModified { get; set; }

	public Version GetDtoVersion() => new(1, 1);
}
