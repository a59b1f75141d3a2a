/*
 * A text output with style, size, alignment and inversion. Setters change it in place and return
 * it, so after Print.Text the caller can chain changes such as ending the row or centring.
 */
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects.Printing;

/// <summary>
/// A run of text with its style, size and alignment. It shares its row with the next item until it is marked end of line.
/// </summary>
[ProtoContract]
public class OutputText : OutputBase
{
    [JsonConstructor]
    public OutputText(string text, bool isEndOfLine = false, Styles style = Styles.Normal, Heights height = Heights.SingleHeight,
        Widths width = Widths.SingleWidth, Alignments alignment = Alignments.Left, bool isInverted = false)
        : base(OutputTypes.OutputText)
    {
        Text = text;
        IsEndOfLine = isEndOfLine;
        Style = style;
        Height = height;
        Width = width;
        Alignment = alignment;
        IsInverted = isInverted;
    }

    /// <summary>
    /// Gives protobuf-net a parameterless constructor to fill the private setters from the numbered
    /// fields.
    /// </summary>
    private OutputText()
    {
    }

    [ProtoMember(1)] public string Text { get; private set; }
    [ProtoMember(2)] public Styles Style { get; private set; }
    [ProtoMember(3)] public Heights Height { get; private set; }
    [ProtoMember(4)] public Widths Width { get; private set; }
    [ProtoMember(5)] public Alignments Alignment { get; private set; }
    [ProtoMember(6)] public bool IsInverted { get; private set; }

    /// <summary>
    /// Each setter changes this instance and returns it. For example,
    /// print.Text("Total").SetIsEndOfLine(true) ends the row after "Total".
    /// </summary>
    public OutputText SetIsEndOfLine(bool isEndOfLine)
    {
        IsEndOfLine = isEndOfLine;
        return this;
    }

    public OutputText SetStyle(Styles style)
    {
        Style = style;
        return this;
    }

    public OutputText SetHeight(Heights height)
    {
        Height = height;
        return this;
    }

    public OutputText SetWidths(Widths width)
    {
        Width = width;
        return this;
    }

    public OutputText SetAlignment(Alignments alignment)
    {
        Alignment = alignment;
        return this;
    }

    /// <summary>
    /// Copies all seven settings through the constructor, including IsInverted, which has no setter
    /// and can be set only there.
    /// </summary>
    public override OutputBase CopyOf() => new OutputText(Text, IsEndOfLine, Style, Height, Width, Alignment, IsInverted);

    /// <summary>
    /// Every setting counts, so the same text in bold or right-aligned gives different components.
    /// </summary>
    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return OutputType;
        yield return IsEndOfLine;
        yield return Text;
        yield return Style;
        yield return Height;
        yield return Width;
        yield return Alignment;
        yield return IsInverted;
    }
}
