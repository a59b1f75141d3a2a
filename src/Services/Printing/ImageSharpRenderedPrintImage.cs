/*
 * Owns one rendered canvas and releases it on disposal. It exposes the canvas size, a per-pixel
 * luminance buffer for comparing renderings, and PNG encoding, optionally rotated 180 degrees,
 * split into strips no taller than a given height.
 */
using Weltetor.Wildcat.Shared.Services.Sms;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Processing;
using SixLabors.ImageSharp.PixelFormats;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

#nullable enable

namespace Weltetor.Wildcat.Shared.Services.Printing;

internal sealed class ImageSharpRenderedPrintImage : RenderedPrintImage {
    private readonly Image<Rgba32> _image;

    public ImageSharpRenderedPrintImage(Image<Rgba32> image) {
        _image = image;
    }

    public override int Width => _image.Width;
    public override int Height => _image.Height;

    public override byte[] GetLuminance() {
        int width = _image.Width;
        // The buffer is row-major with one byte per pixel at y * width + x, so a 576 by 100 canvas
        // gives 57600 bytes, the layout that PrintImageDifference.Compare reads with the same
        // width.
        byte[] luminance = new byte[width * _image.Height];

        _image.ProcessPixelRows(accessor => {
            for (int y = 0; y < accessor.Height; y++) {
                ReadOnlySpan<Rgba32> row = accessor.GetRowSpan(y);

                for (int x = 0; x < row.Length; x++) {
                    luminance[(y * width) + x] = PrintImageDifference.Luminance(row[x].R, row[x].G, row[x].B);
                }
            }
        });

        return luminance;
    }

    public override async Task<List<Tuple<int, MemoryStream>>> ToPngStripsAsync(int maxHeight, bool rotateImage, bool useCompression, CancellationToken cancellationToken) {
        List<Tuple<int, MemoryStream>> images = new List<Tuple<int, MemoryStream>>();

        // Rotation works on a copy, so the held image stays unrotated for later calls.
        using Image<Rgba32>? rotated = rotateImage ? _image.Clone(x => x.RotateFlip(RotateMode.Rotate180, FlipMode.None)) : null;
        Image<Rgba32> image = rotated ?? _image;

        // No height restrictions
        if (image.Height <= maxHeight) {
            MemoryStream ms = new MemoryStream();

            await ImageSharpPrintImageRenderer.SaveAsPngAsync(image, ms, useCompression, cancellationToken);

            images.Add(new Tuple<int, MemoryStream>(image.Height, ms));

            return images;
        }

        // Each pair gives a strip's top row and its height. The strip is cropped from a copy and
        // encoded, and the copy is disposed straight away. The streams are left positioned after
        // the data written to them.
        foreach ((int y, int height) in PrintImageStrips.Split(image.Height, maxHeight)) {
            using (Image<Rgba32> clone = image.Clone(i => i.Crop(new Rectangle(0, y, image.Width, height)))) {
                MemoryStream ms = new MemoryStream();

                await ImageSharpPrintImageRenderer.SaveAsPngAsync(clone, ms, useCompression, cancellationToken);

                images.Add(new Tuple<int, MemoryStream>(height, ms));
            }
        }

        return images;
    }

    /// <summary>
    /// This is the only place the canvas is released, so callers must dispose the rendered image.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if (disposing) {
            _image.Dispose();
        }
    }
}
