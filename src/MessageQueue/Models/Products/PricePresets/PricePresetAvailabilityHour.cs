/*
 * One availability window of a price preset: a day of the week paired with a time period, plus
 * identity and timestamps. PricePreset holds these in AvailabilityHours.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Products.PricePresets;

using System;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

/// <summary>
/// Each property carries a ProtoMember attribute, so protobuf-net writes all of them.
/// </summary>
[ProtoContract]
public class PricePresetAvailabilityHour
{
    public PricePresetAvailabilityHour(
        Guid id,
        DateTime created,
        DateTime modified,
        DayOfWeekTypes dayOfWeek,
        TTimePeriod timePeriod)
    {
        Id = id;
        Created = created;
        Modified = modified;
        DayOfWeek = dayOfWeek;
        TimePeriod = timePeriod;
    }
    
    /// <summary>
    /// Lets protobuf-net create the object before it sets members 1 to 5.
    /// </summary>
    public PricePresetAvailabilityHour()
    {
    }

    [ProtoMember(1)]
    public Guid Id { get; set; }
    [ProtoMember(2)]
    public DateTime Created { get; set; }
    [ProtoMember(3)]
    public DateTime Modified { get; set; }
    [ProtoMember(4)]
    public DayOfWeekTypes DayOfWeek { get; set; }
    [ProtoMember(5)]
    public TTimePeriod TimePeriod { get; set; }
}
