/*
 * Converts logo bytes into a receipt-ready PNG. SkiaPrintImageDecoder.Load enforces the byte,
 * pixel and PNG/JPEG limits. An image larger than 576x300 is shrunk to fit, keeping its aspect
 * ratio. The result is drawn onto an opaque white canvas and encoded as PNG. An image already
 * within the limits keeps its size and is only flattened.
 */
using System;
using SkiaSharp;

namespace Weltetor.Wildcat.Shared.Services.Printing;

// Converts supplied logo files into one small format for receipts.
public static class ReceiptLogoImageProcessor
{
    public const int MaxWidth = 576;
    public const int MaxHeight = 300;
    /// <summary>
    /// These re-export the decoder's limits; Load is what enforces them.
    /// </summary>
    public const int MaxSourceBytes = SkiaPrintImageDecoder.MaxSourceBytes;
    public const long MaxSourcePixels = SkiaPrintImageDecoder.MaxSourcePixels;

    // Scales within the logo limits and flattens transparency onto white.
    public static byte[] ToPrintablePng(byte[] source)
    {
        using var decoded = SkiaPrintImageDecoder.Load(source);
        var width = decoded.Width;
        var height = decoded.Height;

        if (width > MaxWidth || height > MaxHeight)
        {
            // The smaller scale wins. For 1152x200, the scales are 0.5 and 1.5, giving 576x100.
            // For 600x600, they are 0.96 and 0.5, giving 300x300.
            var widthScale = MaxWidth / (double)width;
            var heightScale = MaxHeight / (double)height;
            if (widthScale < heightScale)
            {
                height = Math.Max(1, (int)Math.Round(height * widthScale));
                width = MaxWidth;
            }
            else
            {
                width = Math.Max(1, (int)Math.Round(width * heightScale));
                height = MaxHeight;
            }
        }

        SkiaSharp.SKBitmap resized = null;
        try
        {
            if (width != decoded.Width || height != decoded.Height)
            {
                resized = SkiaPrintImageDecoder.Resize(decoded, width, height);
            }

            // The opaque Rgb888x canvas is cleared to white first, so transparent parts of the
            // premultiplied logo end up white rather than black.
            using var image = new SKBitmap(new SKImageInfo(width, height, SKColorType.Rgb888x, SKAlphaType.Opaque));
            using var canvas = new SKCanvas(image);
            canvas.Clear(SKColors.White);
            canvas.DrawBitmap(resized ?? decoded, 0, 0);

            using var png = image.Encode(SKEncodedImageFormat.Png, 100);
            return png.ToArray();
        }
        finally
        {
            // The resized copy is freed even if encoding throws; the decoded bitmap is freed by
            // its using.
            resized?.Dispose();
        }
    }
}
