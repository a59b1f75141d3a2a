/*
 * Audit event for a check split into new checks. It can be built in two ways: Newtonsoft.Json uses
 * the public constructor, and protobuf-net uses the private parameterless constructor plus the
 * numbered members. The constructor stores each argument as given, without validation, so the
 * collections are the caller's own instances.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;

[ProtoContract]
public class CheckSplitAuditLogEvent : ICheckAuditLogEvent
{
    // Public constructor used for JSON deserialization
    [JsonConstructor]
    public CheckSplitAuditLogEvent(
		Guid outletId,
		Guid checkId,
		Guid tenantUserId,
		Guid? clientId,
		IReadOnlyCollection<Check> newChecks,
		IReadOnlyCollection<Guid> checkSplitIntoIds,
		SalesLocationInfoWithName salesLocation,
		List<CheckItem> items,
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
		NewChecks = newChecks;
		CheckSplitIntoIds = checkSplitIntoIds;
		SalesLocation = salesLocation;
		Items = items;
		AuditLogMetadata = auditLogMetadata;
		SourceModified = sourceModified;
		Timestamp = timestamp;
		Incremental = incremental;
		CheckActionType = checkActionType;
	}

	// Private parameterless constructor required for ProtoBuf serialization
	private CheckSplitAuditLogEvent() { }

	/// <summary>
	/// Protobuf tag numbers identify fields on the wire, and renumbering or reusing one breaks
	/// reading of events already serialized. Tags do not follow constructor order: Items is 7 and
	/// CheckSplitIntoIds is 8.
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
	public IReadOnlyCollection<Check> NewChecks { get; private set; }

	[ProtoMember(6)]
	public SalesLocationInfoWithName SalesLocation { get; private set; }

	[ProtoMember(7)]
    public List<CheckItem> Items { get; private set; }

	[ProtoMember(8)]
	public IReadOnlyCollection<Guid> CheckSplitIntoIds { get; private set; }

	[ProtoMember(9)]
	public AuditLogMetadata AuditLogMetadata { get; private set; }

	/// <summary>
	/// Unlike the other properties, SourceModified has a public setter and can be changed after
	/// construction.
	/// </summary>
	[ProtoMember(10)]
    public DateTime SourceModified { get; set; }

    [ProtoMember(11)]
    public DateTime Timestamp { get; private set; }

	[ProtoMember(12)]
    public Incremental Incremental { get; private set; }

	[ProtoMember(13)]
	public CheckActionTypes CheckActionType { get; private set; }

	/// <summary>
	/// Returns a new Version 1.5 on each call.
	/// </summary>
	public Version GetDtoVersion() => new(1, 5);
}
