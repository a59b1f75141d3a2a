/*
 * Immutable entry pairing one day of the week with a time period, with its own id and creation and
 * modification times. PricePreset.AvailabilityHours holds a collection of these, and nothing here
 * checks for overlapping periods or repeated days.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.PricePresets;

public class PricePresetAvailabilityHour : IDto
{
    #region ctor

    [System.Text.Json.Serialization.JsonConstructor]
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

    #endregion ctor

    #region Properties

    public Guid Id { get; }
    public DateTime Created { get; }
    public DateTime Modified { get; }
    public DayOfWeekTypes DayOfWeek { get; }
    public TTimePeriod TimePeriod { get; }

    #endregion Properties
}
