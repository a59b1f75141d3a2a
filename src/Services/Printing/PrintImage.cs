using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Services.Printing;

// A print which has been drawn and can be used repeatedly
// to produce images for ticket printers or previews.
internal abstract class RenderedPrintImage : IDisposable
{
    // Dimensions of the complete rendering.
    public abstract int Width { get; }
    public abstract int Height { get; }

    /// <summary>
    /// One byte per pixel, in row-major order.
    /// </summary>
    public abstract byte[] GetLuminance();
    /// <summary>
    /// Each tuple holds a strip's height and its PNG stream. The caller owns the streams.
    /// </summary>
    public abstract Task<List<Tuple<int, MemoryStream>>> ToPngStripsAsync(
        int maxHeight,
        bool rotateImage,
        bool useCompression,
        CancellationToken cancellationToken);

    protected abstract void Dispose(bool disposing);

    // Frees the rendered bitmap and native graphics objects.
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

// A logo or another configured image could not be decoded.
public class PrintImageDecodeException : FormatException
{
    public PrintImageDecodeException(string message)
        : base(message)
    {
    }
}

// Sizing decisions shared by the Skia renderer and its tests.
internal static class PrintImageLayout
{
    public const int DefaultWidthPercent = 80;

    // A tall narrow image is reduced to this multiple of the page
    // width because its height is limited by contiguous memory.
    public const int MaxHeightToAvailableWidth = 2;

    // Widths are integer arithmetic for predictable receipt layout;
    // extremely tall images are constrained by height.
    public static (int Width, int Height) Calculate(
        int sourceWidth,
        int sourceHeight,
        int availableWidth,
        decimal? widthRatio)
    {
        if (sourceWidth <= 0 || sourceHeight <= 0)
        {
            throw new ArgumentOutOfRangeException(
                nameof(sourceWidth),
                $"The image is {sourceWidth}x{sourceHeight} pixels.");
        }

        // The ratio is truncated to whole percent, so 0.555 becomes 55.
        var widthPercent = widthRatio.HasValue
            ? (int)(widthRatio.Value * 100)
            : DefaultWidthPercent;
        // Integer division rounds down. For example, a width of 576 at the default 80% gives 460.
        var width = Math.Max(1, availableWidth * widthPercent / 100);
        var height = Scale(sourceHeight, width, sourceWidth);
        var maxHeight = availableWidth * MaxHeightToAvailableWidth;

        // The height is capped at twice the available width, and the width shrinks to keep the
        // aspect ratio. For example, a 100x1000 image at 576 wide becomes 115x1152.
        if (height > maxHeight)
        {
            height = maxHeight;
            width = Scale(sourceWidth, maxHeight, sourceHeight);
        }

        return (width, height);
    }

    private static int Scale(int value, int numerator, int denominator)
    {
        return Math.Max(1, (int)Math.Round((double)value * numerator / denominator, MidpointRounding.AwayFromZero));
    }
}

// Ticket printers receive bounded-height strips. Each strip overlaps
// the next one by a few rows so adjacent strips do not lose detail.
internal static class PrintImageStrips
{
    public const int OverlapMargin = 10;

    /// <summary>
    /// Strips come back bottom-first. Every strip except the last one found is maxHeight plus
    /// OverlapMargin rows tall.
    /// </summary>
    public static List<(int Offset, int Height)> Split(int imageHeight, int maxHeight)
    {
        var strips = new List<(int Offset, int Height)>();
        if (imageHeight <= maxHeight)
        {
            strips.Add((0, imageHeight));
            return strips;
        }

        for (var srcOffsetTop = 0; srcOffsetTop != imageHeight;)
        {
            int nextOffsetTop;
            int srcOffsetBottom;
            // A remainder of OverlapMargin rows or fewer is merged into the final strip, so that
            // strip can be up to maxHeight + 10 rows. For example, 210 rows with a maximum of 100
            // give strips at 0 (110 rows) and 100 (110 rows).
            if (srcOffsetTop + maxHeight + OverlapMargin >= imageHeight)
            {
                nextOffsetTop = imageHeight;
                srcOffsetBottom = nextOffsetTop;
            }
            else
            {
                nextOffsetTop = srcOffsetTop + maxHeight;
                srcOffsetBottom = nextOffsetTop + OverlapMargin;
            }

            // Prepend the strip so the strips are listed from the bottom
            // of the image upwards.
            strips.Insert(0, (srcOffsetTop, srcOffsetBottom - srcOffsetTop));
            srcOffsetTop = nextOffsetTop;
        }

        return strips;
    }
}
