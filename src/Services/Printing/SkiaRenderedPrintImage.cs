/*
 * Owns a rendered bitmap and turns it into PNG strips. If asked, it first rotates the image 180
 * degrees in place. PrintImageStrips.Split then gives overlapping row ranges. Each range is
 * encoded either by TwoBitPngEncoder from a luminance array or as a full-colour PNG subset.
 * Rotation replaces the stored bitmap, so a second rotated call turns the image back. All work
 * runs synchronously, and the returned task is already complete.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SkiaSharp;

namespace Weltetor.Wildcat.Shared.Services.Printing;

// A rendered print image that exposes strip output and luminance data.
internal sealed class SkiaRenderedPrintImage : RenderedPrintImage
{
    private SKBitmap _bitmap;

    public SkiaRenderedPrintImage(SKBitmap bitmap)
    {
        _bitmap = bitmap;
    }

    public override int Width => _bitmap.Width;
    public override int Height => _bitmap.Height;

    public override byte[] GetLuminance()
    {
        // Each pixel is read as four bytes with no row padding. The first three are used as red,
        // green and blue, and the fourth is ignored.
        var pixels = _bitmap.GetPixelSpan();
        var values = new byte[_bitmap.Width * _bitmap.Height];
        for (var index = 0; index < values.Length; index++)
        {
            values[index] = Luminance(pixels[index * 4], pixels[index * 4 + 1], pixels[index * 4 + 2]);
        }

        return values;
    }

    public override Task<List<Tuple<int, System.IO.MemoryStream>>> ToPngStripsAsync(
        int maxHeight,
        bool rotateImage,
        bool useCompression,
        CancellationToken cancellationToken)
    {
        if (rotateImage)
        {
            Rotate180();
        }

        // Luminance is computed once for the whole image and shared by all strips.
        var dump = useCompression ? GetLuminance() : null;
        var strips = new List<Tuple<int, System.IO.MemoryStream>>();
        foreach (var (srcOffsetTop, height) in PrintImageStrips.Split(_bitmap.Height, maxHeight))
        {
            // Cancellation is checked only between strips.
            cancellationToken.ThrowIfCancellationRequested();
            var memory = new System.IO.MemoryStream();
            if (useCompression)
            {
                TwoBitPngEncoder.Encode(dump!, _bitmap.Width, srcOffsetTop, height, memory);
            }
            else
            {
                using var strip = new SKBitmap();
                // ExtractSubset shares the source pixels, so no copy is made. It fails only for
                // rows outside the bitmap.
                if (!_bitmap.ExtractSubset(strip, SKRectI.Create(0, srcOffsetTop, _bitmap.Width, height)))
                {
                    throw new InvalidOperationException(
                        $"Rows {srcOffsetTop} to {srcOffsetTop + height} are outside the {_bitmap.Width}x{_bitmap.Height} print image.");
                }

                using var encoded = strip.Encode(SKEncodedImageFormat.Png, 100);
                encoded.SaveTo(memory);
            }

            // The height includes the overlap rows.
            strips.Add(new Tuple<int, System.IO.MemoryStream>(height, memory));
        }

        return Task.FromResult(strips);
    }

    internal static byte Luminance(byte red, byte green, byte blue)
    {
        // The integer weights sum to 1000, and the +500 rounds to the nearest value. Pure red
        // (255, 0, 0) gives (76245 + 500) / 1000 = 76, and white gives 255.
        return (byte)((red * 299 + green * 587 + blue * 114 + 500) / 1000);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _bitmap.Dispose();
        }
    }

    private void Rotate180()
    {
        var rotated = new SKBitmap(_bitmap.Info);
        using (var canvas = new SKCanvas(rotated))
        {
            // Mirroring both axes around the centre is a 180-degree rotation.
            canvas.Scale(-1, -1, _bitmap.Width / 2f, _bitmap.Height / 2f);
            canvas.DrawBitmap(_bitmap, 0, 0);
        }

        // The old bitmap is freed and replaced, so later calls see the rotated image.
        _bitmap.Dispose();
        _bitmap = rotated;
    }
}
