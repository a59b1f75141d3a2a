/*
 * Captures a change to an outlet's tip settings as an audit event that holds the previous and the
 * new values of both settings side by side, so a reader can see what changed without loading
 * earlier state. Json.NET builds it through the annotated constructor, and protobuf-net through
 * the private parameterless one with members set by field number.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Outlets;

[ProtoContract]
public class OutletTipSettingsUpdatedAuditLogEvent : IOutletAuditLogEvent
{
    [Newtonsoft.Json.JsonConstructor]
    public OutletTipSettingsUpdatedAuditLogEvent(Guid outletId,
                                                 Guid tenantId,
                                                 ShowTipAs oldShowTipAs,
                                                 ReduceAmountOn oldReduceAmountOn,
                                                 ShowTipAs newShowTipAs,
                                                 ReduceAmountOn newReduceAmountOn,
                                                 AuditLogMetadata auditLogMetadata,
                                                 DateTime sourceModified)
    {
        OutletId = outletId;
        TenantId = tenantId;
        OldShowTipAs = oldShowTipAs;
        OldReduceAmountOn = oldReduceAmountOn;
        NewShowTipAs = newShowTipAs;
        NewReduceAmountOn = newReduceAmountOn;
        AuditLogMetadata = auditLogMetadata;
        SourceModified = sourceModified;
    }

    private OutletTipSettingsUpdatedAuditLogEvent()
    {
    }

    [ProtoMember(1)]
    public Guid OutletId { get; private set; }

    [ProtoMember(2)]
    public Guid TenantId { get; private set; }

    /// <summary>
    /// Fields 3 and 4 hold the old values and fields 5 and 6 the new ones, and the constructor
    /// takes them in the same old-then-new order. Swapping two arguments of the same enum type
    /// still compiles but records the change backwards.
    /// </summary>
    [ProtoMember(3)]
    public ShowTipAs OldShowTipAs { get; private set; }

    [ProtoMember(4)]
    public ReduceAmountOn OldReduceAmountOn { get; private set; }

    [ProtoMember(5)]
    public ShowTipAs NewShowTipAs { get; private set; }

    [ProtoMember(6)]
    public ReduceAmountOn NewReduceAmountOn { get; private set; }

    [ProtoMember(7)]
    public AuditLogMetadata AuditLogMetadata { get; private set; }

    [ProtoMember(8)]
    public DateTime SourceModified { get; set; }

    public Version GetDtoVersion() => new(1,0);
}
