/*
 * Renders a print job's output items into a white RGBA bitmap with SkiaSharp. Render runs
 * HandleImage twice over the same items: first with no canvas to measure the height, then on a
 * canvas of that height to draw. HandleImage walks the items top to bottom, keeping a running y
 * and the previous text item's bounds so text not ending a line can share a row. Text uses one of
 * four preloaded fonts, and embedded images are loaded once per render and shared by both passes.
 */
using Weltetor.Wildcat.Shared.ValueObjects.Printing;
using Serilog;
using SkiaSharp;

namespace Weltetor.Wildcat.Shared.Services.Printing;

internal sealed class SkiaSharpPrintImageRenderer : IPrintImageRenderer
{
	private const string EuropaRegularNormal = "europa-regular-normal";
	private const string EuropaRegularBig = "europa-regular-big";
	private const string EuropaBoldNormal = "europa-bold-normal";
	private const string EuropaBoldBig = "europa-bold-big";
	private const int NormalFontSize = 26;
	private const int BigFontSize = 50;
	private const int TabWidth = 4;
	private const int LineSpacing = 8;
	private const int LeftSpacing = 5;
	private const int RightSpacing = 5;
	private const float SeparatorThickness = 2;
	private const float SeparatorHeight = 16f;
	private const float SeparatorOffsetX = SeparatorThickness / 4;
	private const float SeparatorOffsetY = 0.65f;
	private readonly ILogger _logger;
	/// <summary>
	/// Four fonts built once per renderer, regular and bold, each at normal and big size, keyed by
	/// the constants above.
	/// </summary>
	private readonly Dictionary<string, SkiaPrintFont> _fonts;

	public SkiaSharpPrintImageRenderer(IResourceService resourceService, ILogger logger)

	{
		var regular = resourceService.Fonts["EuropaRegular"];
		var bold = resourceService.Fonts["EuropaBold"];
		_fonts = new Dictionary<string, SkiaPrintFont>
		{
			[EuropaRegularNormal] = SkiaPrintFont.Get(regular, NormalFontSize, TabWidth),
			[EuropaRegularBig] = SkiaPrintFont.Get(regular, BigFontSize, TabWidth),
			[EuropaBoldNormal] = SkiaPrintFont.Get(bold, NormalFontSize, TabWidth),
			[EuropaBoldBig] = SkiaPrintFont.Get(bold, BigFontSize, TabWidth)
		};
		_logger = logger;
	}

	public RenderedPrintImage Render(Print print, int width)
	{
		// Images are sized to the content width, which is the image width minus both side margins,
		// and are disposed after both passes.
		using var images = SkiaEmbeddedPrintImages.Load(print, width - LeftSpacing - RightSpacing, _logger);

		// Measuring pass: a null canvas makes HandleImage only advance y; the Max keeps the bitmap
		// at least one pixel tall when nothing advances it.
		var height = Math.Max(1, HandleImage(print, width, null, images));
		var bitmap = new SKBitmap(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Unpremul));
		try
		{
			using (var canvas = new SKCanvas(bitmap))
			{
				canvas.Clear(SKColors.White);
				HandleImage(print, width, canvas, images);
			}
			// On success the returned image holds the bitmap; the catch disposes it only when
			// drawing throws.
			return new SkiaRenderedPrintImage(bitmap);
		}
		catch
		{
			bitmap.Dispose();
			throw;
		}
	}

	/// <summary>
	/// Callers pass the content width as imageWidth; for example, with 566 and a 100-wide layout,
	/// Centred gives 233 and Right gives 566 - 110 = 456.
	/// </summary>
	private static float GetDrawOriginX(Alignments alignment, int imageWidth, float width)
	{
		return alignment switch
		{
			Alignments.Centred => (imageWidth - width) / 2.0f,
			Alignments.Right => imageWidth - (width + LeftSpacing + RightSpacing),
			_ => 0.0f,
		};
	}

	private int HandleImage(Print print, int imageWidth, SKCanvas? canvas, SkiaEmbeddedPrintImages embeddedImages)
	{
		var width = imageWidth - LeftSpacing - RightSpacing;
		var y = 0.0f;
		var bounds = SKRect.Empty;
		OutputText? prev = null;
		using var paint = new SKPaint { IsAntialias = true };

		foreach (var item in print.Output)
		{
			if (item is OutputText text)
			{
				var font = GetFont(text);
				var layout = font.Layout(text.Text, width);
				var origin = new SKPoint(GetDrawOriginX(text.Alignment, width, layout.Width), y);
				var itemBounds = SKRect.Create(origin, new SKSize(layout.Width, layout.Height));
				// Text that did not end its line leaves y unchanged, so the next item starts on
				// the same row; if the two overlap, the new item moves down by the previous item's
				// height.
				if (bounds.IntersectsWith(itemBounds) && prev is not null && !prev.IsEndOfLine)
				{
					y += bounds.Height;
					origin = new SKPoint(origin.X, origin.Y + bounds.Height);
				}

				if (canvas is not null)
				{
					// The item's box is filled with the background colour first (black for
					// inverted text), then the glyphs are drawn in the opposite colour.
					paint.Color = text.IsInverted ? SKColors.Black : SKColors.White;
					canvas.DrawRect(SKRect.Create(origin, itemBounds.Size), paint);
					paint.Color = text.IsInverted ? SKColors.White : SKColors.Black;
					layout.Draw(canvas, origin, paint);
				}

				bounds = itemBounds;
				prev = text;
				if (text.IsEndOfLine)
				{
					y += itemBounds.Height;
				}

				continue;
			}

			if (item is OutputNewLine)
			{
				// Windows GDI+ uses the regular font's line height as the full-line advance.
				y += _fonts[EuropaRegularNormal].Layout("X", width).Height + LineSpacing;
				bounds = SKRect.Empty;
				prev = null;
				continue;
			}

			if (item is OutputSeparator)
			{
				if (canvas is not null)
				{
					float SeparatorY = y + LineSpacing + SeparatorThickness + SeparatorOffsetY;
					using var pen = new SKPaint
					{
						Color = SKColors.Black,
						IsAntialias = true,
						Style = SKPaintStyle.Stroke,
						StrokeWidth = SeparatorThickness,
						StrokeCap = SKStrokeCap.Butt
					};
					canvas.DrawLine(LeftSpacing - SeparatorOffsetX, SeparatorY,
						imageWidth - (RightSpacing - 1) + SeparatorOffsetX, SeparatorY, pen);
				}
				y += SeparatorHeight;
				bounds = SKRect.Empty;
				prev = null;
				continue;
			}

			if (item is OutputImage image)
			{
				var bitmap = embeddedImages.Get(image);
				if (bitmap is not null)
				{
					// Centred on the full image width, not the content width, using integer
					// division.
					var x = (imageWidth - bitmap.Width) / 2;
					// Windows truncates JPEG image positions after the heading line-advance calculation.
					canvas?.DrawBitmap(bitmap, x, (int)y);
				}

				// Since Windows-generated images are embedded already sized, use their height directly.
				y += bitmap?.Height ?? 0;
				bounds = SKRect.Empty;
				prev = null;
				continue;
			}

			_logger.Warning("Output type {OutputType} is not supported.", item.OutputType);
		}

		// Convert.ToInt32 rounds the float total to the nearest integer, with ties going to even.
		return Convert.ToInt32(y);
	}

	private SkiaPrintFont GetFont(OutputText text)
	{
		// The big font is used only when both height and width are doubled; either one alone keeps
		// the normal size.
		var doubleSize = text.Height == Heights.DoubleHeight && text.Width == Widths.DoubleWidth;
		if (text.Style == Styles.Bold)
		{
			return _fonts[doubleSize ? EuropaBoldBig : EuropaBoldNormal];
		}

		return _fonts[doubleSize ? EuropaRegularBig : EuropaRegularNormal];
	}
}

/// <summary>
/// Width and Height are rounded up to whole pixels; an empty layout has zero width and height.
/// </summary>
internal sealed class SkiaTextLayout(SkiaPrintFont font, List<SkiaTextLine> lines)
{
	public float Width { get; } = lines.Count == 0 ? 0 : MathF.Ceiling(lines.Max(x => x.Width));
	public float Height { get; } = MathF.Ceiling(lines.Count * font.LineHeight);

	public void Draw(SKCanvas canvas, SKPoint origin, SKPaint paint)
	{
		// All glyph outlines go into one path, each offset to its line's baseline (line top plus
		// the font's ascent), and the path is filled with a single draw call.
		using var path = new SKPath();
		for (var i = 0; i < lines.Count; i++)
		{
			var line = lines[i];
			var baseline = origin.Y + i * font.LineHeight + font.Ascent;
			for (var glyphIndex = 0; glyphIndex < line.Glyphs.Length; glyphIndex++)
			{
				path.AddPath(font.GetGlyphPath(line.Glyphs[glyphIndex]),
					origin.X + line.Positions[glyphIndex].X,
					baseline + line.Positions[glyphIndex].Y);
			}
		}
		canvas.DrawPath(path, paint);
	}
}

internal sealed class SkiaTextLine(ushort[] glyphs, SKPoint[] positions, float width)
{
	public ushort[] Glyphs { get; } = glyphs;
	public SKPoint[] Positions { get; } = positions;
	public float Width { get; } = width;
}
