/*
 * Flat, mutable carrier for one print instruction inside a Print message. A single class holds
 * text, image and payload-free entries, and which properties carry data depends on OutputType.
 * Each constructor fills only the fields of its kind and leaves the rest null, so a reader must
 * check OutputType before trusting Text or ImageAsString.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Printing
{
    using Weltetor.Wildcat.Shared.ValueObjects.Printing;

    public class Output
    {
        public Output(OutputTypes outputType, bool isEndOfLine, string text, Styles style,
            Heights height, Widths width, Alignments alignment)
        {
            OutputType = outputType;
            IsEndOfLine = isEndOfLine;
            Text = text;
            Style = style;
            Height = height;
            Width = width;
            Alignment = alignment;
        }

        /// <summary>
        /// Used for entries with no payload; every nullable property stays null.
        /// </summary>
        public Output(OutputTypes outputType, bool isEndOfLine)
        {
            OutputType = outputType;
            IsEndOfLine = isEndOfLine;
        }

        /// <summary>
        /// Image entries keep the image as a string; a null widthRatio is accepted as is.
        /// </summary>
        public Output(OutputTypes outputType, bool isEndOfLine, string imageAsString, decimal? widthRatio)
        {
            OutputType = outputType;
            IsEndOfLine = isEndOfLine;
            ImageAsString = imageAsString;
            WidthRatio = widthRatio;
        }

        public Output()
        {
        }

        public OutputTypes OutputType { get; set; }
        public bool IsEndOfLine { get; set; }
        public string? Text { get; set; }
        public Styles? Style { get; set; }
        public Heights? Height { get; set; }
        public Widths? Width { get; set; }
        public Alignments? Alignment { get; set; }
        public string? ImageAsString { get; set; }
        public decimal? WidthRatio { get; set; }
    }
}
