/*
 * Loads fonts and lays text out into lines of shaped glyphs. Typefaces are cached by path, and
 * fonts by path, size and tab width. Both caches are static ConcurrentDictionaries of Lazy values,
 * so each constructor runs once per key even when GetOrAdd races. Layout splits text at newlines,
 * expands tabs, and shapes each paragraph with HarfBuzz in font design units. It converts the
 * result to pixels with size divided by units per em, and wraps between clusters. Glyph outlines
 * are cached per font.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using SkiaSharp;
using SkiaSharp.HarfBuzz;
using HarfBuzzSharp;
using Buffer = HarfBuzzSharp.Buffer;
using Font = HarfBuzzSharp.Font;

namespace Weltetor.Wildcat.Shared.Services.Printing;

// A concurrently usable font and the HarfBuzz font used to shape its text.
internal sealed class SkiaPrintFont
{
    // A parsed typeface with its HarfBuzz font at design-unit scale.
    private sealed class Typeface
    {
        public Typeface(string path)
        {
            SkiaTypeface = SKTypeface.FromFile(path) ??
                           throw new ArgumentException($"The font {path} could not be loaded.", nameof(path));
            // The ttcIndex selects the right face when the file is a font collection, so HarfBuzz
            // shapes the same face Skia draws.
            var face = new Face(SkiaTypeface.OpenStream(out var ttcIndex).ToHarfBuzzBlob(), ttcIndex);
            UnitsPerEm = face.UnitsPerEm;
            HarfBuzzFont = new Font(face);
            // With the scale equal to units per em, HarfBuzz positions come back in design units;
            // _scale later turns them into pixels.
            HarfBuzzFont.SetScale(UnitsPerEm, UnitsPerEm);
            HarfBuzzFont.SetFunctionsOpenType();
        }

        public SKTypeface SkiaTypeface { get; }
        public Font HarfBuzzFont { get; }
        public int UnitsPerEm { get; }
    }

    // Parsed typefaces by file path, shared between concurrent threads.
    private static readonly ConcurrentDictionary<string, Lazy<Typeface>> Typefaces =
        new(StringComparer.Ordinal);

    // Caches scaled typefaces and metrics, which are immutable,
    // and shares them safely between concurrent threads.
    private static readonly ConcurrentDictionary<(string Path, float Size, int TabWidth), Lazy<SkiaPrintFont>> Fonts = new();

    private readonly Typeface _typeface;
    private readonly float _scale;
    private readonly string _tab;
    private readonly ConcurrentDictionary<uint, SKPath> _glyphPaths = new();

    private SkiaPrintFont(string path, float size, int tabWidth)
    {
        // A Lazy that throws caches its exception, so a path that fails to load keeps throwing on
        // later requests.
        _typeface = Typefaces.GetOrAdd(path, x => new Lazy<Typeface>(() => new Typeface(x))).Value;
        // Example: with size 24 and 2048 units per em, an advance of 1024 units becomes 12 pixels.
        _scale = size / _typeface.UnitsPerEm;
        // A tab width of zero makes tabs disappear.
        _tab = new(' ', tabWidth);
        Font = new SKFont(_typeface.SkiaTypeface, size)
        {
            Edging = SKFontEdging.Antialias,
            Hinting = SKFontHinting.None,
            Subpixel = true,
            LinearMetrics = true
        };
        Font.GetFontMetrics(out var metrics);
        // Skia reports ascent as a negative distance above the baseline, so it is negated. The
        // line height adds the ascent, descent and leading.
        Ascent = -metrics.Ascent;
        LineHeight = -metrics.Ascent + metrics.Descent + metrics.Leading;
    }

    public SKFont Font { get; }
    public float Ascent { get; }
    public float LineHeight { get; }

    /// <summary>
    /// The key uses the exact float size, so sizes that differ only slightly create separate cached
    /// fonts.
    /// </summary>
    public static SkiaPrintFont Get(string path, float size, int tabWidth) =>
        Fonts.GetOrAdd((path, size, tabWidth), key =>
            new Lazy<SkiaPrintFont>(() => new SkiaPrintFont(key.Path, key.Size, key.TabWidth))).Value;

    public SkiaTextLayout Layout(string text, float wrappingLength)
    {
        var lines = new List<SkiaTextLine>();
        // Null or empty text yields no lines. An empty paragraph, as between two newlines, still
        // yields one empty line.
        if (!string.IsNullOrEmpty(text))
        {
            foreach (var paragraph in text.Replace("\r\n", "\n").Split('\n'))
            {
                LayoutParagraph(paragraph.Replace("\t", _tab), wrappingLength, lines);
            }
        }
        return new SkiaTextLayout(this, lines);
    }

    /// <summary>
    /// A glyph with no outline gets an empty path, so callers never receive null.
    /// </summary>
    public SKPath GetGlyphPath(ushort glyph) =>
        _glyphPaths.GetOrAdd(glyph, x => Font.GetGlyphPath((ushort)x) ?? new SKPath());

    private void LayoutParagraph(string paragraph, float wrappingLength, List<SkiaTextLine> lines)
    {
        using var buffer = new Buffer();
        buffer.AddUtf16(paragraph);
        buffer.GuessSegmentProperties();
        _typeface.HarfBuzzFont.Shape(buffer);

        var infos = buffer.GlyphInfos;
        var positions = buffer.GlyphPositions;
        var glyphs = new List<ushort>();
        var offsets = new List<SKPoint>();
        float width = 0;

        for (var i = 0; i < infos.Length; i++)
        {
            var advance = positions[i].XAdvance * _scale;
            // Cluster is an index into the paragraph's UTF-16 text, because the buffer was filled
            // with AddUtf16.
            var whitespace = char.IsWhiteSpace(paragraph[(int)infos[i].Cluster]);
            // Breaking at clusters prevents CJK, emoji, and combining sequences
            // from being split. Trailing spaces are invisible at a line end.
            if (glyphs.Count > 0 &&
                !whitespace &&
                width + advance >= wrappingLength &&
                infos[i].Cluster != infos[i - 1].Cluster)
            {
                lines.Add(new SkiaTextLine([..glyphs], [..offsets], width));
                glyphs.Clear();
                offsets.Clear();
                width = 0;
            }

            // After shaping, Codepoint holds the glyph index, not the character.
            glyphs.Add((ushort)infos[i].Codepoint);
            offsets.Add(new SKPoint(
                width + positions[i].XOffset * _scale,
                -positions[i].YOffset * _scale));
            width += advance;
        }

        // The last line is always added, even when it is empty.
        lines.Add(new SkiaTextLine([..glyphs], [..offsets], width));
    }
}
