/*
 * Represents an area as an ordered list of Location points, built from three or more points or
 * from GeoJSON polygon text through GPolygon. An empty list marks the undefined area, which
 * Undefined, IsUndefined, ToGeoJson and CopyOf all rely on. Writing GeoJSON puts each point as
 * [longitude, latitude] in a single ring, which mirrors the read side.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Extensions;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class Geofence : ValueObject<Geofence>
{
    public Geofence(IEnumerable<Location> locations)
    {
        if (locations == null)
        {
            throw new System.ArgumentException(nameof(locations));
        }
        // Fewer than three points cannot bound an area, so the public constructor rejects them,
        // and an empty input fails here too.
        if (locations.Count() < 3)
        {
            throw new BadRequestException("An invalid area was provided");
        }

        Locations = locations.ToList();
    }

    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    private Geofence(List<Location> locations)
    {
        // JSON deserializers and CopyOf reach this constructor, which skips the three-point check
        // and turns null into an empty, undefined area.
        Locations = locations ?? [];
    }

    private Geofence()
    {
        Locations = [];
    }

    /// <summary>
    /// Each access builds a new empty instance.
    /// </summary>
    public static Geofence Undefined => new();

    [ProtoMember(1)]
    public IReadOnlyCollection<Location> Locations { get; private set; }

    public static Geofence CreateFromGeoJson(string geoJson)
    {
        // Blank input yields the undefined area instead of a parse error.
        if (geoJson.IsNullEmptyOrWhiteSpace())
        {
            return Undefined;
        }

        var settings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        };

        // GeoJSON stores each point as [longitude, latitude], so the second element becomes latitude
        // and the first longitude; only the outer ring is kept.
        return new Geofence(JsonConvert.DeserializeObject<GPolygon>(geoJson, settings).Coordinates.Take(1).SelectMany(
            i => i.Select(l => new Location(l.ElementAt(1), l.First()))));
    }

    public bool IsUndefined()
    {
        return !Locations.Any();
    }

    public string ToGeoJson()
    {
        if (IsUndefined())
        {
            return null;
        }

        // The one-argument GPolygon constructor sets Type to "Polygon", and the camelCase resolver
        // below writes the members as "coordinates" and "type".
        var polygon = new GPolygon([Locations.Select(i => new[] { i.Longitude, i.Latitude }).ToArray()]);

        var settings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        };
        return JsonConvert.SerializeObject(polygon, settings);
    }

    public override Geofence CopyOf()
    {
        if (Locations.Any())
        {
            var newList = new List<Location>();
            foreach (var location in Locations) newList.Add(location.CopyOf());

            // newList is a List<Location>, so overload resolution inside the class picks the
            // private constructor rather than the public one.
            return new Geofence(newList);
        }

        return Undefined;
    }

    protected override IEnumerable<object> GetEqualityComponents()
    {
        // Locations are yielded in stored order, so the same points in another order give a
        // different sequence.
        foreach (var location in Locations) yield return location;
    }
}
