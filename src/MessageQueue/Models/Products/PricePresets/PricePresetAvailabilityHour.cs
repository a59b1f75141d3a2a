namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Products.PricePresets;

using System;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using ProtoBuf;

/// <summary>
/// No ProtoMember attributes on the properties, so protobuf-net writes none of them as is.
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
    
    public PricePresetAvailabilityHour()
    {
    }

    public Guid Id { get; set; }
    public DateTime Created { get; set; }
    public DateTime Modified { get; set; }
    public DayOfWeekTypes DayOfWeek { get; set; }
    public TTimePeriod TimePeriod { get; set; }
}
