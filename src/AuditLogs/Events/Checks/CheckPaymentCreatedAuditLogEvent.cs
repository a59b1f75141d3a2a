/*
 * Describes an audit-log event for a payment created on a check, recording CheckPaymentId,
 * PaymentMethod, Amount and PaymentType with optional control-unit serial and code strings. It
 * also holds the check, outlet, client and tenant user ids, the sales location, the items, the
 * action type, metadata, timestamps and an Incremental value. It is built by its constructor for
 * JSON use or by protobuf-net through the private constructor, and all properties except
 * SourceModified are read-only from outside.
 */
using Weltetor.Wildcat.Shared.AuditLogs.Models.Checks;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using MediatR;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Checks;

[ProtoContract]
public class CheckPaymentCreatedAuditLogEvent : ICheckAuditLogEvent
{
    /// <summary>
    /// Nothing here ties the arguments together: Amount is not checked against the items, and each
    /// control-unit string may be null or empty on its own.
    /// </summary>
    [JsonConstructor]
    public CheckPaymentCreatedAuditLogEvent(
        Guid outletId,
        Guid checkId,
        Guid tenantUserId,
        Guid checkPaymentId,
        PaymentMethod paymentMethod,
        Money amount,
        PaymentTypes paymentType,
        Guid? clientId,
        SalesLocationInfoWithName salesLocation,
        List<CheckItem> items,
        string? controlUnitSerial,
        string? controlUnitCode,
        AuditLogMetadata auditLogMetadata,
        DateTime sourceModified,
        DateTime timestamp,
        Incremental incremental,
        CheckActionTypes checkActionType)
        : this()
    {
        OutletId = outletId;
        CheckId = checkId;
        TenantUserId = tenantUserId;
        CheckPaymentId = checkPaymentId;
        PaymentMethod = paymentMethod;
        Amount = amount;
        PaymentType = paymentType;
        ClientId = clientId;
        SalesLocation = salesLocation;
        Items = items;
        ControlUnitSerial = controlUnitSerial;
        ControlUnitCode = controlUnitCode;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
        Timestamp = timestamp;
        Incremental = incremental;
        CheckActionType = checkActionType;
    }

    /// <summary>
    /// Lets protobuf-net create an instance before it fills the tagged properties.
    /// </summary>
    private CheckPaymentCreatedAuditLogEvent()
    {
    }

    [ProtoMember(1)]
    public Guid OutletId { get; private set; }

    [ProtoMember(2)]
    public Guid CheckId { get; private set; }

    [ProtoMember(3)]
    public Guid TenantUserId { get; private set; }

    [ProtoMember(4)]
    public Guid CheckPaymentId { get; private set; }

    [ProtoMember(5)]
    public PaymentMethod PaymentMethod { get; private set; }

    [ProtoMember(6)]
    public Money Amount { get; private set; }

    [ProtoMember(7)]
    public PaymentTypes PaymentType { get; private set; }

    [ProtoMember(8)]
    public Guid? ClientId { get; private set; }

    [ProtoMember(9)]
    public SalesLocationInfoWithName SalesLocation { get; private set; }

    [ProtoMember(10)]
    public List<CheckItem> Items { get; private set; } = null!;

    /// <summary>
    /// protobuf-net writes no field for a null string, so tags 11 and 12 may be absent from the
    /// data and read back as null.
    /// </summary>
    [ProtoMember(11)]
    public string? ControlUnitSerial { get; private set; }

    [ProtoMember(12)]
    public string? ControlUnitCode { get; private set; }

    [ProtoMember(13)]
    public AuditLogMetadata AuditLogMetadata { get; private set; } = null!;

    /// <summary>
    /// Unlike the other properties this setter is public, so the value can be changed after
    /// construction.
    /// </summary>
    [ProtoMember(14)]
    public DateTime SourceModified { get; set; }

    [ProtoMember(15)]
    public DateTime Timestamp { get; private set; }

    [ProtoMember(16)]
    public Incremental Incremental { get; private set; }

    [ProtoMember(17)]
    public CheckActionTypes CheckActionType { get; private set; }

    /// <summary>
    /// Returns the constant 1.5 for every instance.
    /// </summary>
    public Version GetDtoVersion()
    {
        return new Version(1, 5);
    }
}
