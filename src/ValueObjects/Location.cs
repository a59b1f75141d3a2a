/*
 * Holds a latitude and longitude as decimals, each range-checked on construction. Two sentinel
 * pairs lie outside the real ranges, Unknown at (100, 200) and Anonymous at (101, 201), and they
 * pass the checks too. Because they are outside the ranges, they cannot be mistaken for a real
 * place.
 */
using System.Collections.Generic;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class Location : ValueObject<Location>
{
    public static readonly decimal MaxPositiveLatitude = new(90);
    public static readonly decimal MaxPositiveLongitude = new(180);
    public static readonly decimal MaxNegativeLatitude = new(-90);
    public static readonly decimal MaxNegativeLongitude = new(-180);
    public static readonly decimal UnknownLatitude = new(100);
    public static readonly decimal UnknownLongitude = new(200);
    public static readonly decimal AnonymousLatitude = new(101);
    public static readonly decimal AnonymousLongitude = new(201);

    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public Location(decimal latitude, decimal longitude)
    {
        // Latitude is checked first, so when both values are bad the latitude error is the one
        // thrown.
        Latitude = ValidateLatitude(latitude);
        Longitude = ValidateLongitude(longitude);
    }

    /// <summary>
    /// Leaves both values at 0 without running the checks.
    /// </summary>
    private Location()
    {
    }

    /// <summary>
    /// Each access builds a new instance.
    /// </summary>
    public static Location Unknown => new(UnknownLatitude, UnknownLongitude);
    public static Location Anonymous => new(AnonymousLatitude, AnonymousLongitude);

    [ProtoMember(1)]
    public decimal Latitude { get; private set; }

    [ProtoMember(2)]
    public decimal Longitude { get; private set; }

    public override Location CopyOf()
    {
        return new Location(Latitude, Longitude);
    }

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Latitude;
        yield return Longitude;
    }

    private decimal ValidateLongitude(decimal lon)
    {
        // Each axis is checked alone, so a sentinel longitude with a real latitude, such as (10,
        // 200), is accepted. Bounds are inclusive: 180 and -180 pass, while 180.1 throws.
        if (lon == UnknownLongitude ||
            lon == AnonymousLongitude ||
            (lon >= MaxNegativeLongitude && lon <= MaxPositiveLongitude))
        {
            return lon;
        }

        throw new System.ArgumentException(
            $"A location longitude value is not valid. The value needs to be in range between {MaxNegativeLongitude} and {MaxPositiveLongitude}.");
    }

    private decimal ValidateLatitude(decimal lat)
    {
        // Bounds are inclusive here too: 90 passes and 91 throws, while 100 and 101 pass only as
        // the sentinels.
        if (lat == UnknownLatitude ||
            lat == AnonymousLatitude ||
            (lat >= MaxNegativeLatitude && lat <= MaxPositiveLatitude))
        {
            return lat;
        }

        throw new System.ArgumentException(
            $"A location latitude value is not valid. The value needs to be in range between {MaxNegativeLatitude} and {MaxPositiveLatitude}.");
    }
}
