/*
 * Holds a latitude/longitude pair for protobuf-net; the private empty constructor lets the
 * serializer create instances.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales;

[ProtoContract]
public class LocationModel
{
    public LocationModel(decimal latitude, decimal longitude)
    {
        Latitude = latitude;
        Longitude = longitude;
    }

    private LocationModel()
    {
    } //Constructor required for serialization

    /// <summary>
    /// Field numbers identify members on the wire, so renumbering breaks existing serialized data.
    /// </summary>
    [ProtoMember(1)] public decimal Latitude { get; set; }

    [ProtoMember(2)] public decimal Longitude { get; set; }
}
