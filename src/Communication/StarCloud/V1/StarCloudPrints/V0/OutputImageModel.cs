/*
 * Image output element: the image as a string plus an optional width ratio; a null ratio is sent
 * as absent.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.StarCloud.V1.StarCloudPrints.V0
{
    [Serializable]
    [ProtoContract]
    public class OutputImageModel : OutputBaseModel
    {
        [ProtoMember(3)]
        public string ImageAsString { get; set; }

        [ProtoMember(4)]
        public decimal? WidthRatio { get; set; }
    }
}
