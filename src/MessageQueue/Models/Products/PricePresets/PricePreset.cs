/*
 * Message-queue contract for a named price preset of one tenant, with its availability hours and
 * the outlets it is shared to. The full constructor derives SourceModified from Created, Modified
 * and Deleted instead of taking it as an argument, and that value travels as protobuf field 13.
 * GetDtoVersion reports 2.0.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Products.PricePresets;

using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Weltetor.Wildcat.Shared.Extensions;
using ProtoBuf;

[ProtoContract]
public class PricePreset : IMessageQueueDto
{
    public PricePreset(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid tenantId,
        string name,
        OrderFormats orderFormats,
        ClientAppTypes clientAppTypes,
        bool showAsLabelInOrderApps,
        bool hasAvailabilityHours,
        DateTime? deleted,
        IReadOnlyCollection<PricePresetAvailabilityHour> availabilityHours,
        IReadOnlyCollection<PricePresetShareItem> outletShares)
    {
        Id = id;
        Created = created;
        Modified = modified;
        TenantId = tenantId;
        Name = name;
        // Parameter and property names differ here: orderFormats fills OrderFormat, and
        // clientAppTypes fills ClientTypes.
        OrderFormat = orderFormats;
        ClientTypes = clientAppTypes;
        ShowAsLabelInOrderApps = showAsLabelInOrderApps;
        HasAvailabilityHours = hasAvailabilityHours;
        Deleted = deleted;
        AvailabilityHours = availabilityHours;
        OutletShares = outletShares;
        // Runs last, after Created, Modified and Deleted are assigned, because MaxCoalesceUtcNow
        // reads those properties rather than the parameters.
        SourceModified = Created.MaxCoalesceUtcNow(Modified, Deleted);
    }
    
    /// <summary>
    /// Skips the derivation, so SourceModified stays at its default unless a serializer or caller
    /// sets it.
    /// </summary>
    public PricePreset()
    {
    }
    
    [ProtoMember(1)]
    public Guid Id { get; set; }
    [ProtoMember(2)]
    public DateTime Created { get; set; }
    [ProtoMember(3)]
    public DateTime Modified { get; set; }
    [ProtoMember(4)]
    public Guid TenantId { get; set; }
    [ProtoMember(5)]
    public string Name { get; set; }
    [ProtoMember(6)]
    public OrderFormats OrderFormat { get; set; }
    [ProtoMember(7)]
    public ClientAppTypes ClientTypes { get; set; }
    [ProtoMember(8)]
    public bool ShowAsLabelInOrderApps { get; set; }
    /// <summary>
    /// Stored apart from AvailabilityHours; the constructor does not check that the two agree.
    /// </summary>
    [ProtoMember(9)]
    public bool HasAvailabilityHours { get; set; }
    [ProtoMember(10)]
    public DateTime? Deleted { get; set; }
    [ProtoMember(11)]
    public IReadOnlyCollection<PricePresetAvailabilityHour> AvailabilityHours { get; set; }
    [ProtoMember(12)]
    public IReadOnlyCollection<PricePresetShareItem> OutletShares { get; set; }
    [ProtoMember(13)]
    public DateTime SourceModified { get; set; }

    public Version GetDtoVersion()
    {
        return new Version(2, 0);
    }
}
