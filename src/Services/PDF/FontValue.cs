using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Services.PDF;

/// <summary>
/// The font value.
/// </summary>
[ProtoBuf.ProtoContract]
public class FontValue : ValueObject<FontValue>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="FontValue"/> class.
    /// </summary>
    /// <param name="fontSize">
    /// The font size.
    /// </param>
    public FontValue(float fontSize)
        : this(fontSize, Styles.Normal, "#000000")
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FontValue"/> class.
    /// </summary>
    /// <param name="size">
    /// The size.
    /// </param>
    /// <param name="style">
    /// The style.
    /// </param>
    public FontValue(float size, Styles style)
        : this(size, style, "#000000")
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FontValue"/> class.
    /// </summary>
    /// <param name="size">
    /// The size.
    /// </param>
    /// <param name="style">
    /// The style.
    /// </param>
    /// <param name="hexColor">
    /// The hex color.
    /// </param>
    public FontValue(float size, Styles style, string hexColor)
    {
        // There is no range or format check, so a zero or negative size, or a color string in any
        // form, is stored as given.
        this.Size = size;
        this.Style = style;
        // The shorter constructors pass "#000000" and Styles.Normal here as defaults.
        this.HexColor = hexColor;
    }

    /// <summary>
    /// Initializes a new instance of the FontValue class.
    /// </summary>
    private FontValue()
    {
    }

    /// <summary>
    /// Gets the size.
    /// </summary>
    [ProtoBuf.ProtoMember(1)]
    public float Size { get; private set; }

    /// <summary>
    /// Gets the style.
    /// </summary>
    [ProtoBuf.ProtoMember(2)]
    public Styles Style { get; private set; }

    /// <summary>
    /// Gets the hex color.
    /// </summary>
    [ProtoBuf.ProtoMember(3)]
    public string HexColor { get; private set; }

    /// <summary>
    /// Copies of.
    /// </summary>
    public override FontValue CopyOf()
    {
        // The copy compares equal to this instance because it carries every member listed in the
        // equality components.
        return new FontValue(this.Size, this.Style, this.HexColor);
    }

    /// <summary>
    /// Gets the equality components.
    /// </summary>
    protected override IEnumerable<object> GetEqualityComponents()
    {
        // Equality uses exactly these three members. A new member left out here makes values that
        // differ only in that member compare equal.
        yield return this.Size;
        yield return this.Style;
        yield return this.HexColor;
    }
}
