/*
 * Records a fee being detached from one outlet, carrying the account and VoucherTracking it had
 * there. It uses the same fields and tags as the event for attaching a fee. Values come in through
 * the constructor or by tag after the private constructor.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using MediatR;
using Newtonsoft.Json;
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Fees
{
	[ProtoContract]
	public class FeeRemovedFromOutletAuditLogEvent : IFeeAuditLogEvent
	{
		[JsonConstructor]
		public FeeRemovedFromOutletAuditLogEvent(
			Guid feeId,
			Guid tenantId,
			Guid outletId,
			string name,
			Guid? accountId,
			VoucherTracking tracking,
			AuditLogMetadata auditLogMetadata,
			DateTime sourceModified)
		{
			this.FeeId = feeId;
			this.TenantId = tenantId;
			this.OutletId = outletId;
			this.Name = name;
			this.AccountId = accountId;
			// Tracking is stored as the reference given, and a null is kept and written as an
			// absent field.
			this.Tracking = tracking;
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
		public string Name { get; private set; }

		[ProtoMember(5)]
		public Guid? AccountId { get; private set; }

		[ProtoMember(6)]
		public VoucherTracking Tracking { get; private set; }

		[ProtoMember(7)]
		public AuditLogMetadata AuditLogMetadata { get; private set; }

		/// <summary>
		/// SourceModified keeps a public setter, so it is the only value that can change after
		/// construction.
		/// </summary>
		[ProtoMember(8)]
		public DateTime SourceModified { get; set; }

		private FeeRemovedFromOutletAuditLogEvent() { }

		public Version GetDtoVersion() => new Version(1, 1);
	}
}
