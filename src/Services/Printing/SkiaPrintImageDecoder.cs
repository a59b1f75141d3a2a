/*
 * Decodes PNG or JPEG bytes into premultiplied RGBA bitmaps, and resizes bitmaps with a filter
 * chosen by how far they shrink. Every rejection is a PrintImageDecodeException, a
 * FormatException, which lets callers catching FormatException skip bad images. The caller owns
 * every returned bitmap and must dispose it.
 */
using System.IO;
using SkiaSharp;

namespace Weltetor.Wildcat.Shared.Services.Printing;

public static class SkiaPrintImageDecoder
{
    public const int MaxSourceBytes = 2 * 1024 * 1024;
    public const long MaxSourcePixels = 16L * 1024 * 1024;

    public static SKBitmap Load(byte[] source)
    {
        // The byte limit is checked before any copy or codec work.
        if (source.Length > MaxSourceBytes)
        {
            throw new PrintImageDecodeException(
                $"The image is {source.Length} bytes, the limit is {MaxSourceBytes}.");
        }

        using var data = SKData.CreateCopy(source);
        using var codec = SKCodec.Create(data);
        if (codec is null ||
            (codec.EncodedFormat != SKEncodedImageFormat.Png &&
             codec.EncodedFormat != SKEncodedImageFormat.Jpeg))
        {
            throw new PrintImageDecodeException("The image is not a PNG or JPEG image.");
        }

        var info = codec.Info;
        // The product is computed in long so that huge dimensions cannot overflow int. 4096x4096
        // equals the limit exactly and is accepted; 4097x4096 is rejected.
        if ((long)info.Width * info.Height > MaxSourcePixels)
        {
            throw new PrintImageDecodeException(
                $"The image is {info.Width}x{info.Height} pixels, the limit is {MaxSourcePixels} pixels.");
        }

        var decodedInfo = new SKImageInfo(info.Width, info.Height, SKColorType.Rgba8888, SKAlphaType.Premul);
        var bitmap = new SKBitmap(decodedInfo);
        // Any result other than Success is rejected, including incomplete input. The bitmap is
        // disposed before throwing, so nothing leaks on failure.
        var result = codec.GetPixels(decodedInfo, bitmap.GetPixels());
        if (result != SKCodecResult.Success)
        {
            bitmap.Dispose();
            throw new PrintImageDecodeException($"The image could not be decoded: {result}.");
        }

        return bitmap;
    }

    // Mipmapped linear filtering when shrinking to less than half the size,
    // Catmull-Rom cubic filtering otherwise.
    public static SKBitmap Resize(SKBitmap source, int width, int height)
    {
        // Example: shrinking width 1000 to 400 gives 800 < 1000, so mipmapped linear filtering is
        // used. Shrinking to 600 with the height halved or less at most uses Catmull-Rom.
        var sampling = width * 2 < source.Width || height * 2 < source.Height
            ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear)
            : new SKSamplingOptions(SKCubicResampler.CatmullRom);

        var result = new SKBitmap(new SKImageInfo(width, height, SKColorType.Rgba8888, SKAlphaType.Premul));
        using var image = SKImage.FromBitmap(source);
        using var canvas = new SKCanvas(result);
        // Src writes source pixels, alpha included, over whatever the new bitmap holds, instead of
        // blending with it.
        using var paint = new SKPaint { BlendMode = SKBlendMode.Src };
        canvas.DrawImage(image, SKRect.Create(width, height), sampling, paint);
        return result;
    }
}
