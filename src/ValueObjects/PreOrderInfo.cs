/*
 * Mutable record of a pre-order's name, attendee count, status, and activation and cancellation
 * details. Activate and Cancel stamp the current UTC time, while other status changes go through
 * SetPreOrderStatus. All six fields take part in equality, so each of these calls changes how the
 * instance compares.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class PreOrderInfo : ValueObject<PreOrderInfo>
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public PreOrderInfo(string name, int noOfAttendees, PreOrderStatuses preOrderStatus, DateTime? activatedAt, string cancelActor, DateTime? canceledAt)
    {
        this.Name = name;
        this.NoOfAttendees = noOfAttendees;
        this.PreOrderStatus = preOrderStatus;
        this.ActivatedAt = activatedAt;
        this.CancelActor = cancelActor;
        this.CanceledAt = canceledAt;
    }

    /// <summary>
    /// Leaves Name, CancelActor and both timestamps null and NoOfAttendees at zero.
    /// </summary>
    public PreOrderInfo(PreOrderStatuses preOrderStatus)
    {
        this.PreOrderStatus = preOrderStatus;
    }
    
    private PreOrderInfo()
    {
    }

    [ProtoMember(1)]
    public string Name { get; private set; }

    [ProtoMember(2)]
    public int NoOfAttendees { get; private set; }

    [ProtoMember(3)]
    public PreOrderStatuses PreOrderStatus { get; private set; }

    [ProtoMember(4)]
    public DateTime? ActivatedAt { get; private set; }

    [ProtoMember(5)]
    public string CancelActor { get; private set; }

    [ProtoMember(6)]
    public DateTime? CanceledAt { get; private set; }

    public void Activate()
    {
        this.PreOrderStatus = PreOrderStatuses.Activated;
        this.ActivatedAt = DateTime.UtcNow;
    }

    /// <summary>
    /// Records who cancelled and when but leaves PreOrderStatus untouched; any status change has to
    /// be made separately through SetPreOrderStatus. A blank actor throws before any field changes.
    /// </summary>
    public void Cancel(string actor)
    {
        if (actor.IsNullEmptyOrWhiteSpace())
        {
            throw new ArgumentException($"Cancel actor could not have null, empty or white space.");
        }

        this.CanceledAt = DateTime.UtcNow;
        this.CancelActor = actor;
    }

    public void SetPreOrderStatus(PreOrderStatuses preOrderStatus)
    {
        this.PreOrderStatus = preOrderStatus;
    }

    public override PreOrderInfo CopyOf()
    {
        // Copies every field, including both timestamps, so the copy compares equal to the source.
        return new PreOrderInfo(this.Name, this.NoOfAttendees, PreOrderStatus, ActivatedAt, CancelActor, CanceledAt);
    }

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Name;
        yield return NoOfAttendees;
        yield return PreOrderStatus;
        yield return ActivatedAt;
        yield return CancelActor;
        yield return CanceledAt;
    }
}
