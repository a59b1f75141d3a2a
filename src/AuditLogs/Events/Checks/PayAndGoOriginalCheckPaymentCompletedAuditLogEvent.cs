/*
 * Audit event recording that payment finished on an original check in a group with child checks.
 * Newtonsoft.Json builds it through the public constructor, and protobuf-net through the private
 * parameterless constructor and numbered members. Arguments are stored as given, without
 * validation. The event carries no line items of its own.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;

[ProtoContract]
public class PayAndGoOriginalCheckPaymentCompletedAuditLogEvent : ICheckAuditLogEvent
{
    // Public constructor used for JSON deserialization
    [JsonConstructor]
    public PayAndGoOriginalCheckPaymentCompletedAuditLogEvent(
		Guid outletId,

		Guid checkId,

		Guid tenantUserId,

		Guid? clientId,

		Guid groupId,

		List<Guid> childCheckIds,

		SalesLocationInfoWithName salesLocation,

		Guid saleSourceId,

		AuditLogMetadata auditLogMetadata,

		DateTime sourceModified,

		DateTime timestamp,

		Incremental incremental,

		CheckActionTypes checkActionType)

	{
		OutletId = outletId;
		CheckId = checkId;
		TenantUserId = tenantUserId;
		ClientId = clientId;
		GroupId = groupId;
		ChildCheckIds = childCheckIds;
		SalesLocation = salesLocation;
		SaleSourceId = saleSourceId;
		// Items is not a constructor argument, so on the JSON path it always starts as an empty
		// list. The private constructor does not initialize it.
		Items = new List<CheckItem>();
		AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
        Timestamp = timestamp;
        Incremental = incremental;
		CheckActionType = checkActionType;
	}

	// Private parameterless constructor required for ProtoBuf serialization
	private PayAndGoOriginalCheckPaymentCompletedAuditLogEvent() { }

	/// <summary>
	/// Tags 1 to 14 follow the constructor order, with Items slotted in at 9. Renumbering breaks
	/// events already serialized.
	/// </summary>
	[ProtoMember(1)]
	public Guid OutletId { get; private set; }

	[ProtoMember(2)]
	public Guid CheckId { get; private set; }

    [ProtoMember(3)]
    public Guid TenantUserId { get; private set; }

    [ProtoMember(4)]
	public Guid? ClientId { get; private set; }

	[ProtoMember(5)]
	public Guid GroupId { get; private set; }

	[ProtoMember(6)]
	public List<Guid> ChildCheckIds { get; private set; }

	[ProtoMember(7)]
	public SalesLocationInfoWithName SalesLocation { get; private set; }

	[ProtoMember(8)]
	public Guid SaleSourceId { get; private set; }

	[ProtoMember(9)]
	public List<CheckItem> Items { get; private set; }

	[ProtoMember(10)]
	public AuditLogMetadata AuditLogMetadata { get; private set; }

	/// <summary>
	/// Public setter, unlike the rest, so SourceModified can change after construction.
	/// </summary>
	[ProtoMember(11)]
    public DateTime SourceModified { get; set; }

    [ProtoMember(12)]
    public DateTime Timestamp { get; private set; }

	[ProtoMember(13)]
    public Incremental Incremental { get; private set; }

	[ProtoMember(14)]
	public CheckActionTypes CheckActionType { get; private set; }

	/// <summary>
	/// Returns a new Version 1.2 on each call.
	/// </summary>
	public Version GetDtoVersion() => new(1, 2);
}
