/*
 * Base type for printable output elements. Each element carries an OutputTypes value, which the
 * JSON converter reads to choose the subclass. Protobuf tells the four subclasses apart by the
 * ProtoInclude tags 100 to 103.
 */
using System.Text.Json.Serialization;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects.Printing
{
    [Newtonsoft.Json.JsonConverter(typeof(OutputBaseConverter))]
    [ProtoContract]
    [ProtoInclude(100, typeof(OutputImage))]
    [ProtoInclude(101, typeof(OutputNewLine))]
    [ProtoInclude(102, typeof(OutputSeparator))]
    [ProtoInclude(103, typeof(OutputText))]
    public abstract class OutputBase : ValueObject<OutputBase>
    {
        [ProtoMember(1)]
        public OutputTypes OutputType { get; protected set; }

        [ProtoMember(2)]
        public bool IsEndOfLine { get; protected set; }

        public OutputBase(OutputTypes outputType)
        {
            OutputType = outputType;
        }
        protected OutputBase() { }
    }
}
