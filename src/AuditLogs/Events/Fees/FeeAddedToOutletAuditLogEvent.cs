/*
 * Records a fee being attached to one outlet, with the outlet-level account and VoucherTracking
 * settings it received there. Values go in through the JSON constructor or, for protobuf-net,
 * through the private constructor followed by tag-by-tag assignment.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using MediatR;
using Newtonsoft.Json;
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Fees
{
	[ProtoContract]
	public class FeeAddedToOutletAuditLogEvent : IFeeAuditLogEvent
	{
		[JsonConstructor]
		public FeeAddedToOutletAuditLogEvent(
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

		/// <summary>
		/// AccountId is nullable, so a link without an account is written with this field absent.
		/// </summary>
		[ProtoMember(5)]
		public Guid? AccountId { get; private set; }

		[ProtoMember(6)]
		public VoucherTracking Tracking { get; private set; }

		[ProtoMember(7)]
		public AuditLogMetadata AuditLogMetadata { get; private set; }

		[ProtoMember(8)]
		public DateTime SourceModified { get; set; }

		private FeeAddedToOutletAuditLogEvent() { }

		/// <summary>
		/// Returns a new Version 1.1 on each call; it is fixed for the class and not read from the
		/// data.
		/// </summary>
		public Version GetDtoVersion() => new Version(1, 1);
	}
}
