/*
 * Decodes each embedded image in a print once and resizes it with PrintImageLayout.Calculate to
 * the available width. Bitmaps are kept per OutputImage instance for the renderer to fetch. An
 * image that fails to decode is logged and skipped, so Get returns null for it. Dispose frees
 * every bitmap and empties the map, after which Get returns null.
 */
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.ValueObjects.Printing;
using Serilog;
using SkiaSharp;

namespace Weltetor.Wildcat.Shared.Services.Printing;

// Decodes embedded images once and keeps them at their fitted sizes.
internal sealed class SkiaEmbeddedPrintImages : System.IDisposable
{
    private readonly Dictionary<OutputImage, SKBitmap> _images;

    private SkiaEmbeddedPrintImages(Dictionary<OutputImage, SKBitmap> images)
    {
        _images = images;
    }

    public static SkiaEmbeddedPrintImages Load(Print print, int availableWidth, ILogger logger)
    {
        // Keys compare by reference, so one instance listed twice is decoded once, while separate
        // instances with equal contents each get their own bitmap.
        var images = new Dictionary<OutputImage, SKBitmap>(ReferenceEqualityComparer.Instance);
        foreach (var item in print.Output)
        {
            if (item is not OutputImage outputImage || images.ContainsKey(outputImage))
            {
                continue;
            }

            SKBitmap source;
            try
            {
                source = SkiaPrintImageDecoder.Load(outputImage.Image);
            }
            catch (FormatException exception)
            {
                // PrintImageDecodeException derives from FormatException, so every decoder
                // rejection lands here. Exceptions of other types propagate.
                logger.Warning(exception, "Skipping an image in the print that could not be decoded.");
                continue;
            }

            // Only the resized copy is kept; the full-size decode is released right after
            // resizing.
            using (source)
            {
                var (width, height) = PrintImageLayout.Calculate(
                    source.Width,
                    source.Height,
                    availableWidth,
                    outputImage.WidthRatio);
                images.Add(outputImage, SkiaPrintImageDecoder.Resize(source, width, height));
            }
        }

        return new SkiaEmbeddedPrintImages(images);
    }

    public SKBitmap Get(OutputImage outputImage) => _images.GetValueOrDefault(outputImage);

    public void Dispose()
    {
        foreach (var image in _images.Values)
        {
            image.Dispose();
        }
        _images.Clear();
    }
}
