/*
 * An image output that keeps its bytes as base64 text and decodes them on demand. By default it
 * ends its row, and its width ratio can be changed afterwards by chaining.
 */
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects.Printing;

/// <summary>
/// A picture given as base64 text, scaled to WidthRatio of the paper width when that is set.
/// </summary>
[ProtoContract]
public class OutputImage : OutputBase
{
    [JsonConstructor]
    public OutputImage(string imageAsString, decimal? widthRatio = null, bool isEndOfLine = true)
        : base(OutputTypes.OutputImage)
    {
        ImageAsString = imageAsString;
        WidthRatio = widthRatio;
        IsEndOfLine = isEndOfLine;
    }

    private OutputImage()
    {
    }

    [ProtoMember(1)] public string ImageAsString { get; private set; }
    [ProtoMember(2)] public decimal? WidthRatio { get; private set; }

    /// <summary>
    /// Decodes on every access and throws FormatException for text that is not valid base64. It is
    /// left out of JSON because ImageAsString already carries the same bytes.
    /// </summary>
    [JsonIgnore]
    public byte[] Image => Convert.FromBase64String(ImageAsString);

    /// <summary>
    /// Changes this instance in place and returns it, so a call can follow Print.Image directly.
    /// </summary>
    public OutputImage SetWidthRatio(decimal? widthRatio)
    {
        WidthRatio = widthRatio;
        return this;
    }

    public override OutputBase CopyOf() => new OutputImage(ImageAsString, WidthRatio, IsEndOfLine);

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return OutputType;
        yield return IsEndOfLine;
        yield return ImageAsString;
        yield return WidthRatio;
    }
}
