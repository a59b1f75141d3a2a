/*
 * Abstract base for print output elements. The ProtoInclude tags 100 to 103 let protobuf-net
 * serialize a List<OutputBaseModel> and restore each element's concrete subtype.
 */
using Weltetor.Wildcat.Shared.ValueObjects.Printing;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.StarCloud.V1.StarCloudPrints.V0
{
    /// <summary>
    /// A new output subtype must be registered here with a tag no other include uses, or it cannot
    /// be serialized through this base.
    /// </summary>
    [Serializable]
    [ProtoContract]
    [ProtoInclude(100, typeof(OutputImageModel))]
    [ProtoInclude(101, typeof(OutputNewLineModel))]
    [ProtoInclude(102, typeof(OutputSeparatorModel))]
    [ProtoInclude(103, typeof(OutputTextModel))]
    public abstract class OutputBaseModel
    {
        [ProtoMember(1)]
        public OutputTypes OutPutType { get; set; }

        [ProtoMember(2)]
        public bool IsEndOfLine { get; set; }
    }
}
