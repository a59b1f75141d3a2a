/*
 * Records a cashbox being opened for one outlet client, carrying the same identity and time fields
 * as the close event plus a flag for manual opening. Json.NET builds it through the annotated
 * constructor and protobuf-net through the private parameterless one, setting properties by field
 * number.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.OutletClients;

[ProtoContract]
public class OpenCashboxAuditLogEvent : ICashboxStatusAuditLogEvent
{
	[Newtonsoft.Json.JsonConstructor]
	public OpenCashboxAuditLogEvent(Guid outletId,
									Guid clientId,
									string clientName,
									Guid? tenantUserId,
									DateTime timeStamp,
									DateTime? localTimestamp,
									bool hasManuallyOpened,
									AuditLogMetadata auditLogMetadata)
	{
		OutletId = outletId;
		ClientId = clientId;
		ClientName = clientName;
		TenantUserId = tenantUserId;
		Timestamp = timeStamp;
		LocalTimestamp = localTimestamp;
		HasManuallyOpened = hasManuallyOpened;
		AuditLogMetadata = auditLogMetadata;
	}

	private OpenCashboxAuditLogEvent()
	{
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

	/// <summary>
	/// Unlike the close event, the local time is nullable here, so an instance can hold no local
	/// time at all instead of a DateTime value.
	/// </summary>
	[ProtoMember(6)]
	public DateTime? LocalTimestamp { get; private set; }

	[ProtoMember(7)]
	public bool HasManuallyOpened { get; private set; }

	[ProtoMember(8)]
	public AuditLogMetadata AuditLogMetadata { get; private set; }

	public Version GetDtoVersion() => new(1, 1);
}
