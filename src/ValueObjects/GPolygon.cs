/*
 * Holds a GeoJSON-style polygon with a type string, where Coordinates is a list of rings, each
 * ring a list of points and each point a list of decimals. The JSON-marked constructor keeps the
 * type as given, while the one-argument constructor sets it to "Polygon". Geofence uses this type
 * to read and write GeoJSON text.
 */
using System.Collections.Generic;
using ProtoBuf;

using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Dtos;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class GPolygon : Dto<GPolygon>
{
    public static readonly string Polygon = nameof(Polygon);

    [Newtonsoft.Json.JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public GPolygon(IReadOnlyList<IReadOnlyList<IReadOnlyList<decimal>>> coordinates, string type)
    {
        Coordinates = coordinates;
        Type = type;
    }

    public GPolygon(IReadOnlyList<IReadOnlyList<IReadOnlyList<decimal>>> coordinates)
    {
        Coordinates = coordinates;
        Type = Polygon;
    }

    private GPolygon()
    {
    }

    [ProtoMember(1)]
    public IReadOnlyList<IReadOnlyList<IReadOnlyList<decimal>>> Coordinates { get; private set; }

    [ProtoMember(2)]
    public string Type { get; private set; }

    public override GPolygon CopyOf()
    {
        // The copy reuses the same coordinate lists instead of duplicating them.
        return new GPolygon(Coordinates, Type);
    }

    protected override IEnumerable<object> GetEqualityComponents()
    {
        // Yields every number in ring, point, coordinate order, and Type is not yielded.
        for (var x = 0; x < Coordinates.Count; x++)
        {
            for (var y = 0; y < Coordinates[x].Count; y++)
            {
                for (var z = 0; z < Coordinates[x][y].Count; z++)
                {
                    yield return Coordinates[x][y][z];
                }
            }
        }
    }
}
