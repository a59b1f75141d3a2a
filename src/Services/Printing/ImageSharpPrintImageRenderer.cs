/*
 * Draws a print's output items onto a white RGBA canvas with ImageSharp. Render decodes and scales
 * the embedded images once, then runs HandleImage twice: first with no canvas to measure the total
 * height, then on a canvas of that height to draw. Both passes follow the same layout path, so any
 * change to how the cursor advances affects the measured height and the drawing together. Fonts
 * are loaded once in the constructor into six wrappers, one for each style and size.
 * SaveAsPngAsync is also used by the rendered image to encode its strips.
 */
using Weltetor.Wildcat.Shared.Services.Sms;
using Weltetor.Wildcat.Shared.ValueObjects.Printing;
using SixLabors.Fonts;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Drawing.Processing;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.Processing;
using SixLabors.ImageSharp.PixelFormats;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;

#nullable enable

namespace Weltetor.Wildcat.Shared.Services.Printing;

internal sealed class ImageSharpPrintImageRenderer : IPrintImageRenderer {
    private const string EuropaRegularNormal = "europa-regular-normal";
    private const string EuropaRegularBig = "europa-regular-big";
    private const string EuropaBoldNormal = "europa-bold-normal";
    private const string EuropaBoldBig = "europa-bold-big";
    private const string EuropaItalicNormal = "europa-italic-normal";
    private const string EuropaItalicBig = "europa-italic-big";

    private const int NormalFontSize = 26;
    private const int BigFontSize = 50;
    private const int TabWidth = 4;
    private const int LineSpacing = 8;
    /// <summary>
    /// Text and embedded images are laid out in the width minus both spacings, so a 576 pixel print
    /// leaves 566 for content.
    /// </summary>
    private const int LeftSpacing = 5;
    private const int RightSpacing = 5;

    private const float SeparatorThickness = 2f;
    /// <summary>
    /// Each separator moves the cursor down by this amount, whatever its line thickness.
    /// </summary>
    private const float SeparatorHeight = 16f;

    private readonly ILogger _logger;
    private readonly Dictionary<string, FontWrapper> _fontWrappers;

    public ImageSharpPrintImageRenderer(IResourceService resourceService, ILogger logger) {
        // The constructor fails at once if any of the three font resources is missing, so no
        // renderer exists without them.
        if (!resourceService.Fonts.ContainsKey("EuropaRegular")) {
            throw new ArgumentException("Missing required font EuropaRegular in resource service");
        }

        if (!resourceService.Fonts.ContainsKey("EuropaBold")) {
            throw new ArgumentException("Missing required font EuropaBold in resource service");
        }

        if (!resourceService.Fonts.ContainsKey("EuropaRegularItalic")) {
            throw new ArgumentException("Missing required font EuropaRegularItalic in resource service");
        }

        FontCollection fontCollection = new();
        FontFamily regularFontFamily = fontCollection.Add(resourceService.Fonts["EuropaRegular"]);
        FontFamily boldFontFamily = fontCollection.Add(resourceService.Fonts["EuropaBold"]);
        FontFamily italicFontFamily = fontCollection.Add(resourceService.Fonts["EuropaRegularItalic"]);

        _fontWrappers = new Dictionary<string, FontWrapper> {
            { EuropaRegularNormal, new FontWrapper(regularFontFamily, NormalFontSize, FontStyle.Regular, TabWidth) },
            { EuropaRegularBig, new FontWrapper(regularFontFamily, BigFontSize, FontStyle.Regular, TabWidth) },
            { EuropaBoldNormal, new FontWrapper(boldFontFamily, NormalFontSize, FontStyle.Bold, TabWidth) },
            { EuropaBoldBig, new FontWrapper(boldFontFamily, BigFontSize, FontStyle.Bold, TabWidth) },
            { EuropaItalicNormal, new FontWrapper(italicFontFamily, NormalFontSize, FontStyle.Bold, TabWidth) },
            { EuropaItalicBig, new FontWrapper(italicFontFamily, BigFontSize, FontStyle.Bold, TabWidth) }
        };
        _logger = logger;
    }

    public RenderedPrintImage Render(Print print, int width) {
        // Images are scaled to the same reduced width that text uses. The using block disposes the
        // decoded images after both passes, once they have been drawn onto the canvas.
        using (EmbeddedPrintImages embeddedImages = EmbeddedPrintImages.Load(print, width - LeftSpacing - RightSpacing, _logger)) {
            // An empty print measures a height of 0, and the canvas needs at least one row.
            int height = Math.Max(1, HandleImage(print, width, null, embeddedImages));
            Image<Rgba32> image = new(width, height, Rgba32.ParseHex("#ffffff"));
            // If drawing throws, the canvas is disposed here. On success, the returned
            // ImageSharpRenderedPrintImage owns the canvas and disposes it.
            try {
                HandleImage(print, width, image, embeddedImages);
                return new ImageSharpRenderedPrintImage(image);
            } catch {
                image.Dispose();
                throw;
            }
        }
    }

    /// <summary>
    /// With compression, the PNG uses a 2-bit palette, so the image is reduced to at most four
    /// colours. Without it, the encoder's default settings are used.
    /// </summary>
    internal static async Task SaveAsPngAsync(Image<Rgba32> image, MemoryStream memoryStream, bool useCompression, CancellationToken cancellationToken) {
        if (useCompression) {
            PngEncoder pngEncoder = new PngEncoder {
                CompressionLevel = PngCompressionLevel.BestCompression,
                ColorType = PngColorType.Palette,
                BitDepth = PngBitDepth.Bit2
            };

            await image.SaveAsPngAsync(memoryStream, pngEncoder, cancellationToken);
        }
        else {
            await image.SaveAsPngAsync(memoryStream, cancellationToken);
        }
    }

    /// <summary>
    /// Walks the output items top to bottom, with currentImageHeight as the vertical cursor, and
    /// returns the final cursor as the height. With a null image it only measures.
    /// </summary>
    private int HandleImage(Print print, int imageWidth, Image<Rgba32>? image, EmbeddedPrintImages embeddedImages) {
        int modifiedImageWidth = imageWidth - LeftSpacing - RightSpacing;
        float currentImageHeight = 0f;
        FontRectangle lastDrawingBounds = new();
        OutputText? lastDrawnText = null;

        foreach (OutputBase output in print.Output) {
            if (output is OutputText outputText) {
                FontWrapper fontWrapper = GetFontWrapper(outputText);
                FontRectangle textSize = TextMeasurer.Measure(outputText.Text, fontWrapper.GetMeasureOptions(modifiedImageWidth, outputText.Alignment));
                Vector2 origin = fontWrapper.GetDrawOrigin(outputText.Alignment, modifiedImageWidth, textSize.Width, currentImageHeight);
                FontRectangle bounds = new(origin, new Vector2(textSize.Width, textSize.Height));

                // Text without an end of line leaves the cursor where it is, so the next piece
                // lands on the same row. If the two boxes overlap, the cursor drops by the
                // previous box's height so they do not overprint. For example, a previous box at y
                // 0 and 30 high moves an overlapping piece to y 30.
                if (lastDrawingBounds.IntersectsWith(bounds) && lastDrawnText != null && !lastDrawnText.IsEndOfLine) {
                    currentImageHeight += lastDrawingBounds.Height;
                    origin = new Vector2(origin.X, origin.Y + lastDrawingBounds.Height);
                }

                Color backgroundColor = Color.White;
                Color textColor = Color.Black;

                if (outputText.IsInverted) {
                    backgroundColor = Color.Black;
                    textColor = Color.White;
                }

                if (image != null) {
                    image.Mutate(x => {
                        // The background is filled over the same box that was measured for the text.
                        x.Fill(backgroundColor, new RectangleF(origin.X, origin.Y, bounds.Width, bounds.Height));
                        x.DrawText(fontWrapper.GetDrawOptions(modifiedImageWidth, origin), outputText.Text, textColor);
                    });
                }

                lastDrawingBounds = bounds;
                lastDrawnText = outputText;

                // Only text that ends a line moves the cursor past it.
                if (outputText.IsEndOfLine) {
                    currentImageHeight += bounds.Height;
                }
            } else if (output is OutputNewLine) {
                // An empty line advances by the height of "X" in the regular normal font plus
                // LineSpacing, so a 30 pixel tall "X" moves the cursor 38. It also clears the
                // overlap tracking.
                FontWrapper regularNormal = _fontWrappers[EuropaRegularNormal];
                FontRectangle emptyLineSize = TextMeasurer.Measure("X", regularNormal.GetDrawOptions(modifiedImageWidth, new PointF(0, currentImageHeight)));
                FontRectangle emptyLineBounds = new(emptyLineSize.X, emptyLineSize.Y, emptyLineSize.Width, emptyLineSize.Height + LineSpacing);
                currentImageHeight += emptyLineBounds.Height;

                lastDrawingBounds = new FontRectangle();
                lastDrawnText = null;
            } else if (output is OutputSeparator) {
                if (image != null) {
                    // The line is drawn LineSpacing plus its thickness (10) below the cursor, 4
                    // pixels in from each edge.
                    float lineHeightPosition = currentImageHeight + LineSpacing + SeparatorThickness;

                    image.Mutate(x => {
                        x.DrawLines(
                            Color.Black,
                            SeparatorThickness,
                            new PointF(4, lineHeightPosition),
                            new PointF(imageWidth - 4, lineHeightPosition));
                    });
                }

                currentImageHeight += SeparatorHeight;
                lastDrawingBounds = new FontRectangle();
                lastDrawnText = null;
            } else if (output is OutputImage outputImage) {
                int xSpacing;
                Image<Rgba32>? imageToEmbed = embeddedImages.Get(outputImage);
                if (imageToEmbed != null) {
                    // The image is centred against the full width, not the reduced width: a 300
                    // pixel image on a 576 pixel canvas starts at x 138.
                    xSpacing = (imageWidth - imageToEmbed.Width) / 2;

                    if (image != null) {
                        image.Mutate(x => x.DrawImage(imageToEmbed, new Point(xSpacing, (int)currentImageHeight), 1f));
                    }
                }

                // Images that could not be decoded were skipped by Load, so Get returns null for
                // them and they take no vertical space.
                currentImageHeight += imageToEmbed?.Height ?? 0;
                lastDrawingBounds = new FontRectangle();
                lastDrawnText = null;
            } else {
                // Because HandleImage runs twice, each unsupported item is logged twice for each
                // render.
                _logger.Warning("Output type {OutputType} is not supported.", output.OutputType);
            }
        }

        // Convert.ToInt32 rounds halves to even, so 120.5 becomes 120 and 121.5 becomes 122.
        return Convert.ToInt32(currentImageHeight);
    }

    /// <summary>
    /// The big size is used only when the text has both double height and double width. Either one
    /// alone gives the normal size. Any style other than Bold or Italic uses the regular font.
    /// </summary>
    private FontWrapper GetFontWrapper(OutputText text) {
        return text.Style switch {
            Styles.Bold => text.Height == Heights.DoubleHeight && text.Width == Widths.DoubleWidth
                ? _fontWrappers[EuropaBoldBig]
                : _fontWrappers[EuropaBoldNormal],
            Styles.Italic => text.Height == Heights.DoubleHeight && text.Width == Widths.DoubleWidth
                ? _fontWrappers[EuropaItalicBig]
                : _fontWrappers[EuropaItalicNormal],
            _ => text.Height == Heights.DoubleHeight && text.Width == Widths.DoubleWidth
                ? _fontWrappers[EuropaRegularBig]
                : _fontWrappers[EuropaRegularNormal],
        };
    }
}
