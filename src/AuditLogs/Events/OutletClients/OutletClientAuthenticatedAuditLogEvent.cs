/*
 * Records that an outlet client was authenticated by a tenant user, as an immutable audit event
 * that Json.NET builds through the annotated constructor and protobuf-net through the private
 * parameterless one.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.OutletClients;

[ProtoContract]
public class OutletClientAuthenticatedAuditLogEvent : IAuditLogEvent
{
	[Newtonsoft.Json.JsonConstructor]
	public OutletClientAuthenticatedAuditLogEvent(Guid outletClientId,
												  Guid outletId,
												  Guid tenantUserId,
												  DateTime timestamp,
												  DateTime sourceModified,
												  AuditLogMetadata auditLogMetadata)
	{
		OutletClientId = outletClientId;
		OutletId = outletId;
		TenantUserId = tenantUserId;
		Timestamp = timestamp;
		SourceModified = sourceModified;
		AuditLogMetadata = auditLogMetadata;
	}

	private OutletClientAuthenticatedAuditLogEvent()
	{
	}

	[ProtoMember(1)]
	public Guid OutletClientId { get; private set; }

	[ProtoMember(2)]
	public Guid OutletId { get; private set; }

	/// <summary>
	/// The tenant user id is a non-nullable Guid here, unlike in the cashbox events, so
	/// deserializing this event never yields null for it.
	/// </summary>
	[ProtoMember(3)]
	public Guid TenantUserId { get; private set; }

	[ProtoMember(4)]
	public DateTime Timestamp { get; private set; }

	[ProtoMember(5)]
	public DateTime SourceModified { get; private set; }

	[ProtoMember(6)]
	public AuditLogMetadata AuditLogMetadata { get; private set; }

	public Version GetDtoVersion() => new(1, 1);
}
