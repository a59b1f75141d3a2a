/*
 * Defines the message-queue payload for a labour cost entry at an outlet, together with the breaks
 * nested inside it, as protobuf-net contracts. A sender fills a LabourCost through the full
 * constructor. The receiver rebuilds it through the parameterless constructor and the property
 * setters. Each break travels as an item of the Breaks list, encoded under LabourCost's tag 9, and
 * carries its own id, start and stop times, scheduled flag and timestamps.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.LabourCosts;

[ProtoContract]
public class LabourCost : IMessageQueueDto
{
    public LabourCost(
        Guid id,
        Guid outletId,
        DateTime from,
        DateTime to,
        Money cost,
        LabourCostTypes labourCostType,
        string externalId,
        CostGroup costGroup,
        List<LabourCostBreak> breaks,
        DateTime created,
        DateTime modified)
    {
        Id = id;
        OutletId = outletId;
        From = from;
        To = to;
        Cost = cost;
        LabourCostType = labourCostType;
        ExternalId = externalId;
        CostGroup = costGroup;
        // The list reference is stored as passed, so later changes the caller makes to that list
        // show up in this message.
        Breaks = breaks;
        Created = created;
        Modified = modified;
    }

    public LabourCost()
    {
        // Needed for protobuf serialization
    }

    /// <summary>
    /// Tag numbers, not property names, identify fields on the wire; changing or reusing one stops
    /// already-queued messages from mapping onto the same properties.
    /// </summary>
    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public Guid OutletId { get; set; }

    [ProtoMember(3)]
    public DateTime From { get; set; }

    [ProtoMember(4)]
    public DateTime To { get; set; }

    [ProtoMember(5)]
    public Money Cost { get; set; }

    [ProtoMember(6)]
    public LabourCostTypes LabourCostType { get; set; }

    [ProtoMember(7)]
    public string? ExternalId { get; set; }
    
    [ProtoMember(8)]
    public CostGroup? CostGroup { get; set; }

    [ProtoMember(9)]
    public List<LabourCostBreak> Breaks { get; set; }

    // Default
    [ProtoMember(10)]
    public DateTime Created { get; set; }
    
    // Default
    [ProtoMember(11)]
    public DateTime Modified { get; set; }

    /// <summary>
    /// Returns a new Version on each call; LabourCostBreak reports the same 2.1.
    /// </summary>
    public Version GetDtoVersion() => new(2, 1);
}

[ProtoContract]
public class LabourCostBreak : IMessageQueueDto
{
    public LabourCostBreak(
        Guid id,
        DateTime start,
        DateTime stop,
        bool isScheduled,
        DateTime created,
        DateTime modified)
    {
        Id = id;
        Start = start;
        Stop = stop;
        IsScheduled = isScheduled;
        Created = created;
        Modified = modified;
    }

    public LabourCostBreak()
    {
    }

    [ProtoMember(1)]
    public Guid Id { get; set; }
    
    [ProtoMember(2)]
    public DateTime Start { get; set; }
    
    [ProtoMember(3)]
    public DateTime Stop { get; set; }
    
    [ProtoMember(4)]
    public bool IsScheduled { get; set; }
    
    // Default
    [ProtoMember(5)]
    public DateTime Created { get; set; }
    
    // Default
    [ProtoMember(6)]
    public DateTime Modified { get; set; }

    public Version GetDtoVersion() => new(2, 1);
}
