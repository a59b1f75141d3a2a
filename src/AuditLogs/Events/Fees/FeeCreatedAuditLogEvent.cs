/*
 * Records a fee's creation with its tax-inclusive amount as Money, its SortPosition and the
 * outlets it is attached to. Newtonsoft.Json rebuilds it by matching JSON property names to the
 * constructor parameters, and protobuf-net rebuilds it by matching member tags.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using MediatR;
using Newtonsoft.Json;
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Fees
{
	[ProtoContract]
	public class FeeCreatedAuditLogEvent : IFeeAuditLogEvent
	{
		[JsonConstructor]
		public FeeCreatedAuditLogEvent(
			Guid feeId,
			Guid tenantId,
			string name,
			Money amountInclTax,
			SortPosition position,
			IReadOnlyCollection<Guid> outletIds,
			AuditLogMetadata auditLogMetadata,
			DateTime sourceModified)
		{
			this.FeeId = feeId;
			this.TenantId = tenantId;
			this.Name = name;
			// The assignment order here differs from the tag order below, where Position is tag 4
			// and AmountInclTax is tag 5; only the tags matter to the protobuf layout.
			this.Position = position;
			this.AmountInclTax = amountInclTax;
			this.OutletIds = outletIds;
			this.AuditLogMetadata = auditLogMetadata;
			this.SourceModified = sourceModified;
		}

		[ProtoMember(1)]
		public Guid FeeId { get; private set; }

		[ProtoMember(2)]
		public Guid TenantId { get; private set; }

		[ProtoMember(3)]
		public string Name { get; private set; }

		[ProtoMember(4)]
		public SortPosition Position { get; private set; }

		[ProtoMember(5)]
		public Money AmountInclTax { get; private set; }

		[ProtoMember(6)]
		public AuditLogMetadata AuditLogMetadata { get; private set; }

		[ProtoMember(7)]
		public DateTime SourceModified { get; set; }

		[ProtoMember(8)]
		public IReadOnlyCollection<Guid> OutletIds { get; private set; }

		private FeeCreatedAuditLogEvent() { }

		/// <summary>
		/// Returns Version 1.2 as a new object on each call.
		/// </summary>
		public Version GetDtoVersion() => new Version(1, 2);
	}
}
