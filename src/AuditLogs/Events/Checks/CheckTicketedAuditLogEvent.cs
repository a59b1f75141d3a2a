/*
 * Audit event recording that a check was ticketed. Newtonsoft.Json builds it through the public
 * constructor, and protobuf-net uses the private parameterless constructor and numbered members.
 * Arguments are stored as given, without validation.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;

[ProtoContract]
public class CheckTicketedAuditLogEvent : ICheckAuditLogEvent
{
    // Public constructor used for JSON deserialization
    [JsonConstructor]
    public CheckTicketedAuditLogEvent(
		Guid checkId,
		Guid? clientId,
		Guid outletId,
		Guid tenantUserId,
		Guid ticketId,
		SalesLocationInfoWithName salesLocation,
		List<CheckItem> items,
		AuditLogMetadata auditLogMetadata,
		DateTime sourceModified,
		DateTime timestamp,
		Incremental incremental)
	{
		CheckId = checkId;
		ClientId = clientId;
		OutletId = outletId;
		TenantUserId = tenantUserId;
		Items = items;
		TicketId = ticketId;
		SalesLocation = salesLocation;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
        Timestamp = timestamp;
		Incremental = incremental;
	}

	// Private parameterless constructor required for ProtoBuf serialization
	private CheckTicketedAuditLogEvent() { }

	/// <summary>
	/// Tag numbers are the wire identity and must stay fixed. Their order differs from the
	/// constructor: CheckId 1, ClientId 2, TicketId 3, OutletId 4.
	/// </summary>
	[ProtoMember(1)]
	public Guid CheckId { get; private set; }

	[ProtoMember(2)]
	public Guid? ClientId { get; private set; }

	[ProtoMember(3)]
	public Guid TicketId { get; private set; }

	[ProtoMember(4)]
	public Guid OutletId { get; private set; }

	[ProtoMember(5)]
	public Guid TenantUserId { get; private set; }

	[ProtoMember(6)]
	public SalesLocationInfoWithName SalesLocation { get; private set; }

	[ProtoMember(7)]
	public List<CheckItem> Items { get; private set; }

	[ProtoMember(8)]
	public AuditLogMetadata AuditLogMetadata { get; private set; }

	/// <summary>
	/// The only property with a public setter, so it stays mutable after construction.
	/// </summary>
	[ProtoMember(9)]
    public DateTime SourceModified { get; set; }

	[ProtoMember(10)]
    public DateTime Timestamp { get; private set; }

	[ProtoMember(11)]
	public Incremental Incremental { get; private set; }

	/// <summary>
	/// Returns a new Version 1.4 on each call.
	/// </summary>
	public Version GetDtoVersion() => new(1, 4);
}
