/*
 * Records an update to a client's change sum as old and new Money amounts, together with the
 * client's id and name, the outlet and an optional tenant user. Unlike the other outlet client
 * events it has no SourceModified, only the caller's Timestamp.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using MediatR;
using Newtonsoft.Json;
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.OutletClients
{
	[ProtoContract]
	public class PosChangeSumUpdatedAuditLogEvent : IAuditLogEvent
	{
		[JsonConstructor]
		public PosChangeSumUpdatedAuditLogEvent(
			Guid outletId,
			Guid clientId,
			string clientName,
			Guid? tenantUserId,
			DateTime timestamp,
			Money oldAmount,
			Money newAmount,
			AuditLogMetadata auditLogMetadata)
		{
			OutletId = outletId;
			ClientId = clientId;
			ClientName = clientName;
			TenantUserId = tenantUserId;
			Timestamp = timestamp;
			// Both amounts are stored as given, so the class keeps no difference between them and
			// does not check that they differ.
			OldAmount = oldAmount;
			NewAmount = newAmount;
			AuditLogMetadata = auditLogMetadata;
		}

		[ProtoMember(1)]
		public Guid OutletId { get; private set; }

		[ProtoMember(2)]
		public Guid ClientId { get; private set; }

		[ProtoMember(3)]
		public string ClientName { get; private set; }

		[ProtoMember(4)]
		public Guid? TenantUserId { get; private set; }

		[ProtoMember(5)]
		public DateTime Timestamp { get; private set; }

		[ProtoMember(6)]
		public Money OldAmount { get; private set; }

		[ProtoMember(7)]
		public Money NewAmount { get; private set; }

		[ProtoMember(8)]
		public AuditLogMetadata AuditLogMetadata { get; private set; }

		private PosChangeSumUpdatedAuditLogEvent() { }

		/// <summary>
		/// Returns Version 1.0 as a new object on each call.
		/// </summary>
		public Version GetDtoVersion() => new Version(1, 0);
	}
}
