using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.PixelFormats;
using System.IO;

#nullable enable

namespace Weltetor.Wildcat.Shared.Services.Printing;

// ImageSharps decoders allocate what their headers say they need, so a single image in
// a print can use a large amount of memory. The source size and pixel count are capped here,
// and metadata is ignored.
public static class PrintImageDecoder
{
    /// <summary>
    /// Checked before any header parsing, so an oversized file is rejected without decoding it.
    /// </summary>
    public const int MaxSourceBytes = 2 * 1024 * 1024;
    /// <summary>
    /// 4096 x 4096 is 16,777,216 pixels, about 64 MiB as Rgba32.
    /// </summary>
    public const long MaxSourcePixels = 4096L * 4096L;

    private static readonly Configuration DecoderConfiguration = CreateDecoderConfiguration();

    public static Image<Rgba32> Load(byte[] source)
    {
        if (source.Length > MaxSourceBytes) {
            // InvalidImageContentException derives from ImageFormatException, so
            // EmbeddedPrintImages skips such images rather than failing the print.
            throw new InvalidImageContentException($"The image is {source.Length} bytes, the limit is {MaxSourceBytes}.");
        }

        IImageInfo info;

        using (MemoryStream stream = new MemoryStream(source, false)) {
            // Identify reads only the header, so the pixel limit is checked before any pixel
            // memory is allocated.
            info = Image.Identify(DecoderConfiguration, stream)
                ?? throw new UnknownImageFormatException("The image is not a PNG or JPEG image.");
        }

        // The product is taken as long so large header dimensions cannot overflow int.
        if ((long)info.Width * info.Height > MaxSourcePixels) {
            throw new InvalidImageContentException($"The image is {info.Width}x{info.Height} pixels, the limit is {MaxSourcePixels} pixels.");
        }

        return Image.Load<Rgba32>(DecoderConfiguration, source);
    }

    private static Configuration CreateDecoderConfiguration()
    {
        // Only PNG and JPEG modules are registered, so any other format is not recognised.
        Configuration configuration = new Configuration(new PngConfigurationModule(), new JpegConfigurationModule());
        configuration.ImageFormatsManager.SetDecoder(PngFormat.Instance, new PngDecoder { IgnoreMetadata = true });
        configuration.ImageFormatsManager.SetDecoder(JpegFormat.Instance, new JpegDecoder { IgnoreMetadata = true });
        return configuration;
    }
}
