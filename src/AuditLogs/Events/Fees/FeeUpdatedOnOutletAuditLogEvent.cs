/*
 * Records a change to one fee's settings on a single outlet as old and new account ids and
 * VoucherTracking values, alongside the fee name. Either account id may be null, so a change from
 * no account to an account, or back again, fits the same shape. Each value is taken as given, with
 * no check that old and new differ.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using MediatR;
using Newtonsoft.Json;
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Fees
{
	[ProtoContract]
	public class FeeUpdatedOnOutletAuditLogEvent : IFeeAuditLogEvent
	{
		[JsonConstructor]
		public FeeUpdatedOnOutletAuditLogEvent(
			Guid feeId,
			Guid tenantId,
			Guid outletId,
			Guid? oldAccountId,
			VoucherTracking oldVoucherTracking,
			Guid? newAccountId,
			VoucherTracking newVoucherTracking,
			string name,
			AuditLogMetadata auditLogMetadata,
			DateTime sourceModified)
		{
			this.FeeId = feeId;
			this.TenantId = tenantId;
			this.OutletId = outletId;
			// Old values take tags 4 and 5 and new values take tags 6 and 7; the protobuf layout
			// depends on those numbers, not on names, so swapping them would read old values as
			// new.
			this.OldAccountId = oldAccountId;
			this.OldVoucherTracking = oldVoucherTracking;
			this.NewAccountId = newAccountId;
			this.NewVoucherTracking = newVoucherTracking;
			this.Name = name;
			this.AuditLogMetadata = auditLogMetadata;
			this.SourceModified = sourceModified;
		}

		[ProtoMember(1)]
		public Guid FeeId { get; private set; }

		[ProtoMember(2)]
		public Guid TenantId { get; private set; }

		[ProtoMember(3)]
		public Guid OutletId { get; private set; }

		[ProtoMember(4)]
		public Guid? OldAccountId { get; private set; }

		[ProtoMember(5)]
		public VoucherTracking OldVoucherTracking { get; private set; }

		[ProtoMember(6)]
		public Guid? NewAccountId { get; private set; }

		[ProtoMember(7)]
		public VoucherTracking NewVoucherTracking { get; private set; }

		[ProtoMember(8)]
		public string Name { get; private set; }

		[ProtoMember(9)]
		public AuditLogMetadata AuditLogMetadata { get; private set; }

		[ProtoMember(10)]
		public DateTime SourceModified { get; set; }

		private FeeUpdatedOnOutletAuditLogEvent() { }

		public Version GetDtoVersion() => new Version(1, 1);
	}
}
