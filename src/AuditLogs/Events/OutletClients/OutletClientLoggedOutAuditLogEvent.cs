/*
 * Records an outlet client logging out, with the outlet, the tenant user and two times, Timestamp
 * and SourceModified, both passed in by the caller. Every property has a private setter, so only
 * construction or deserialization sets it.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using MediatR;
using Newtonsoft.Json;
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.OutletClients
{
	[ProtoContract]
	public class OutletClientLoggedOutAuditLogEvent : IAuditLogEvent
	{
		[JsonConstructor]
		public OutletClientLoggedOutAuditLogEvent(
			Guid outletClientId,
			Guid outletId,
			Guid tenantUserId,
			DateTime timestamp,
			DateTime sourceModified,
			AuditLogMetadata auditLogMetadata)
		{
			this.OutletClientId = outletClientId;
			this.OutletId = outletId;
			this.TenantUserId = tenantUserId;
			this.Timestamp = timestamp;
			this.SourceModified = sourceModified;
			this.AuditLogMetadata = auditLogMetadata;
		}

		[ProtoMember(1)]
		public Guid OutletClientId { get; private set; }

		[ProtoMember(2)]
		public Guid OutletId { get; private set; }

		/// <summary>
		/// TenantUserId is a non-nullable Guid here, so this event always carries a user id value,
		/// unlike the start and stop events.
		/// </summary>
		[ProtoMember(3)]
		public Guid TenantUserId { get; private set; }

		[ProtoMember(4)]		
		public DateTime Timestamp { get; private set; }

		[ProtoMember(5)]
		public DateTime SourceModified { get; private set; }

		[ProtoMember(6)]
		public AuditLogMetadata AuditLogMetadata { get; private set; }

		private OutletClientLoggedOutAuditLogEvent() { }

		public Version GetDtoVersion() => new Version(1, 1);
	}
}
