using Weltetor.Wildcat.Shared.Extensions;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

/// <summary>
///     A class to represent periods of time which the Opening Hours should apply
/// </summary>
[ProtoContract]
public class TPeriod : ValueObject<TPeriod>
{
    /// <summary>
    /// From must be strictly earlier than To, so an empty or reversed period throws.
    /// </summary>
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public TPeriod(DateTime from, DateTime to)
    {
        if (DateTime.Compare(from, to) >= 0)
            throw new ArgumentException("Invalid period, from should be less than to");

        // Both ends are stored as Unspecified because they are compared against local times
        // produced by ConvertFromUtc.
        From = DateTime.SpecifyKind(from, DateTimeKind.Unspecified);
        To = DateTime.SpecifyKind(to, DateTimeKind.Unspecified);
    }

    private TPeriod()
    {
    }

    /// <summary>
    /// These two dates act as the open bounds for Infinity.
    /// </summary>
    private static readonly DateTime _infinityStart = new DateTime(1900, 1, 1);
    private static readonly DateTime _infinityEnd = new DateTime(2200, 1, 1);

    public static TPeriod Infinity => new TPeriod(_infinityStart, _infinityEnd);

    /// <summary>
    ///     Gets the period start
    /// </summary>
    [ProtoMember(1)]
    public DateTime From { get; private set; }

    /// <summary>
    ///     Gets the period end
    /// </summary>
    [ProtoMember(2)]
    public DateTime To { get; private set; }

    /// <summary>
    ///     Checks weather a given date time is less then from period
    /// </summary>
    /// <param name="dateTime"></param>
    /// <param name="timeZoneId"></param>
    /// <returns></returns>
    public bool LessThan(DateTime dateTime, string timeZoneId) => DateTime.Compare(dateTime.ConvertFromUtc(timeZoneId), From) < 0;

    /// <summary>
    ///     Checks weather a given date time is greater then to period
    /// </summary>
    /// <param name="dateTime"></param>
    /// <param name="timeZoneId"></param>
    /// <returns></returns>
    public bool GreaterThan(DateTime dateTime, string timeZoneId) => DateTime.Compare(dateTime.ConvertFromUtc(timeZoneId), To) > 0;

    /// <summary>
    /// Both ends are inclusive. The input is treated as UTC and converted to the zone's local time
    /// before comparing.
    /// </summary>
    public bool Contains(DateTime dateTime, string timeZoneId)
    {
        var period = dateTime.ConvertFromUtc(timeZoneId);
        return DateTime.Compare(period, From) >= 0 && DateTime.Compare(period, To) <= 0;
    }

    /// <summary>
    /// Goes back through the constructor, so the From &lt; To check runs again.
    /// </summary>
    public override TPeriod CopyOf() => new(From, To);

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return From;
        yield return To;
    }
}
