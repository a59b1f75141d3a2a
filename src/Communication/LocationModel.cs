/*
 * Protobuf-serialised latitude and longitude pair. The private parameterless constructor lets the
 * serializer create an instance before it fills the fields.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication
{
    [ProtoContract]
    public class LocationModel
    {
        public LocationModel(decimal latitude, decimal longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        private LocationModel() { }

        [ProtoMember(1)]
        public decimal Latitude { get; set; }

        [ProtoMember(2)]
        public decimal Longitude { get; set; }
    }
}
