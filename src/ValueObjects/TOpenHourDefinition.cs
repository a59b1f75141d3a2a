using Newtonsoft.Json;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Extensions;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

/// <summary>
///     Opening Hours Value object that describes state, day of week and whether it is inside a time
///     defined in Period and TimePeriod
/// </summary>
[ProtoContract]
public class TOpenHourDefinition : ValueObject<TOpenHourDefinition>
{
    /// <summary>
    /// Period and TimePeriod must be non-null, because Contains calls both of them without
    /// checking.
    /// </summary>
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public TOpenHourDefinition(OpeningHoursStates state, DayOfWeekTypes dayOfWeek, TPeriod period,
        TTimePeriod timePeriod)
    {
        State = state;
        DayOfWeek = dayOfWeek;
        Period = period ?? throw new ArgumentNullException(nameof(period));
        TimePeriod = timePeriod ?? throw new ArgumentNullException(nameof(timePeriod));
    }

    private TOpenHourDefinition()
    {
    }

    /// <summary>
    ///     OpeningHours that describes once event will open or close all
    /// </summary>
    [ProtoMember(1)]
    public OpeningHoursStates State { get; private set; }

    /// <summary>
    ///     Defines day-of-week for when OpeningHours applies
    /// </summary>
    [ProtoMember(2)]
    public DayOfWeekTypes DayOfWeek { get; private set; }

    /// <summary>
    ///     Defines the period for when OpeningHours applies
    /// </summary>
    [ProtoMember(3)]
    public TPeriod Period { get; private set; }

    /// <summary>
    ///     Defines the time-period for when OpeningHours applies a day in time-period
    /// </summary>
    [ProtoMember(4)]
    public TTimePeriod TimePeriod { get; private set; }

    /// <summary>
    /// True only when the date range, the weekday and the time of day all match in the given time
    /// zone. The input is treated as UTC.
    /// </summary>
    public bool Contains(DateTime dateTime, string timeZoneId)
    {
        return Period.Contains(dateTime, timeZoneId) &&
               DayOfWeek.Contains(dateTime, timeZoneId) &&
               TimePeriod.Contains(dateTime, timeZoneId);
    }

    /// <summary>
    /// Period and TimePeriod are copied deeply. State and DayOfWeek are plain values.
    /// </summary>
    public override TOpenHourDefinition CopyOf() => new(State, DayOfWeek, Period.CopyOf(), TimePeriod.CopyOf());

    /// <summary>
    /// State takes part in equality, so an open rule and a closed rule over the same times are
    /// different values.
    /// </summary>
    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return State;
        yield return DayOfWeek;
        yield return Period;
        yield return TimePeriod;
    }
}
