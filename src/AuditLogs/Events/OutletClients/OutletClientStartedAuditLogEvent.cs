/*
 * Records an outlet client starting, with the outlet, an optional tenant user and the
 * caller-supplied Timestamp and SourceModified. All properties have private setters and are filled
 * once, either by the constructor or by protobuf-net after the private constructor.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using MediatR;
using Newtonsoft.Json;
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.OutletClients
{
	[ProtoContract]
	public class OutletClientStartedAuditLogEvent : IAuditLogEvent
	{
		[JsonConstructor]
		public OutletClientStartedAuditLogEvent(
			Guid outletClientId,
			Guid outletId,
			Guid? tenantUserId,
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
		/// TenantUserId is nullable, so a start with no user is kept as null and left out of the
		/// protobuf data.
		/// </summary>
		[ProtoMember(3)]
		public Guid? TenantUserId { get; private set; }

		[ProtoMember(4)]		
		public DateTime Timestamp { get; private set; }

		[ProtoMember(5)]
		public DateTime SourceModified { get; private set; }

		[ProtoMember(6)]
		public AuditLogMetadata AuditLogMetadata { get; private set; }

		private OutletClientStartedAuditLogEvent() { }

		public Version GetDtoVersion() => new Version(1, 1);
	}
}
