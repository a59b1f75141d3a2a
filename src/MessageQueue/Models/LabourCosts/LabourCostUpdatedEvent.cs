/*
 * Carries a labour cost's state before and after an update as a protobuf-serialized queue message,
 * and either side may be null.
 */
using Weltetor.Wildcat.Shared.Dtos;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.LabourCosts;

[ProtoContract]
public class LabourCostUpdatedEvent : IMessageQueueDto
{
    /// <summary>
    /// Field numbers 1 and 2 define the wire format, so renumbering them breaks reading
    /// already-queued messages.
    /// </summary>
    [ProtoMember(1)]
    public LabourCost? LabourCostBeforeUpdate { get; set; }
    
    [ProtoMember(2)]
    public LabourCost? LabourCostAfterUpdate { get; set; }

    public LabourCostUpdatedEvent(LabourCost? labourCostBeforeUpdate, LabourCost? labourCostAfterUpdate)
    {
        LabourCostBeforeUpdate = labourCostBeforeUpdate;
        LabourCostAfterUpdate = labourCostAfterUpdate;
    }

    public LabourCostUpdatedEvent()
    {
    }

    public Version GetDtoVersion() => new(1, 0);
}
