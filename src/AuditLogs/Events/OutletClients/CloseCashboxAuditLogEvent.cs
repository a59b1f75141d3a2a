/*
 * Records a cashbox being closed for one outlet client as an immutable audit event that can be
 * rebuilt from either JSON or protobuf. Json.NET fills it through the annotated constructor,
 * matching parameters to members by name, while protobuf-net creates it through the private
 * parameterless constructor and then sets each property by its field number.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.OutletClients;

[ProtoContract]
public class CloseCashboxAuditLogEvent : ICashboxStatusAuditLogEvent
{
	[Newtonsoft.Json.JsonConstructor]
	public CloseCashboxAuditLogEvent(Guid outletId,
									 Guid clientId,
									 string clientName,
									 Guid? tenantUserId,
									 DateTime timestamp,
									 DateTime localTimestamp,
									 AuditLogMetadata auditLogMetadata)
	{
		OutletId = outletId;
		ClientId = clientId;
		ClientName = clientName;
		TenantUserId = tenantUserId;
		Timestamp = timestamp;
		LocalTimestamp = localTimestamp;
		AuditLogMetadata = auditLogMetadata;
	}

	private CloseCashboxAuditLogEvent()
	{
	}

	/// <summary>
	/// The ProtoMember numbers 1 to 7 are the wire identifiers, so renumbering one makes stored or
	/// sent messages decode into the wrong property.
	/// </summary>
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
	public DateTime LocalTimestamp { get; private set; }

	[ProtoMember(7)]
	public AuditLogMetadata AuditLogMetadata { get; private set; }

	public Version GetDtoVersion() => new(1, 1);
}
