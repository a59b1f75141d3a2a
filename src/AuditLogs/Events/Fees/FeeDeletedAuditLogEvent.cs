/*
 * Records a fee's deletion, keeping its name, SortPosition and outlet list, but unlike the
 * creation event it carries no amount. Every value is stored as passed, with no validation.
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
	public class FeeDeletedAuditLogEvent : IFeeAuditLogEvent
	{
		[JsonConstructor]
		public FeeDeletedAuditLogEvent(
			Guid feeId,
			Guid tenantId,
			string name,
			SortPosition position,
			IReadOnlyCollection<Guid> outletIds,
			AuditLogMetadata auditLogMetadata,
			DateTime sourceModified)
		{
			this.FeeId = feeId;
			this.TenantId = tenantId;
			this.Name = name;
			this.Position = position;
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

		/// <summary>
		/// In this class OutletIds takes tag 5, ahead of the metadata and SourceModified, so its
		/// tag differs from the same property on the creation event; each class's tags stand on
		/// their own.
		/// </summary>
		[ProtoMember(5)]
		public IReadOnlyCollection<Guid> OutletIds { get; private set; }

		[ProtoMember(6)]
		public AuditLogMetadata AuditLogMetadata { get; private set; }

		[ProtoMember(7)]
		public DateTime SourceModified { get; set; }

		private FeeDeletedAuditLogEvent() { }

		public Version GetDtoVersion() => new Version(1, 1);
	}
}
