/*
 * Text output element registered under base tag 103. Along with the text it carries style, height,
 * width, alignment and an inverted flag. These use tags 3 to 8 next to the base's OutPutType and
 * IsEndOfLine.
 */
using Weltetor.Wildcat.Shared.ValueObjects.Printing;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.StarCloud.V1.StarCloudPrints.V0
{
    [Serializable]
    [ProtoContract]
    public class OutputTextModel : OutputBaseModel
    {
        /// <summary>
        /// Text has no length or null check; a null value is sent as absent.
        /// </summary>
        [ProtoMember(3)]
        public string Text { get; set; }

        [ProtoMember(4)]
        public Styles Style { get; set; }

        [ProtoMember(5)]
        public Heights Height { get; set; }

        [ProtoMember(6)]
        public Widths Width { get; set; }

        [ProtoMember(7)]
        public Alignments Alignment { get; set; }

        [ProtoMember(8)]
        public bool IsInverted { get; set; }
    }
}
