using Weltetor.Wildcat.Shared.ValueObjects.Printing;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Processing;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Formats;
using Serilog;
using System;
using System.Collections.Generic;

#nullable enable

namespace Weltetor.Wildcat.Shared.Services.Printing;

// Lets a renderer build the output for a print twice: once throw-away, once for real.
// The output is the same at least twice, so each embedded image is decoded up to twice otherwise.
internal sealed class EmbeddedPrintImages : IDisposable {

    private readonly Dictionary<OutputImage, Image<Rgba32>> _images;

    private EmbeddedPrintImages(Dictionary<OutputImage, Image<Rgba32>> images) {
        _images = images;
    }

    public static EmbeddedPrintImages Load(Print print, int availableWidth, ILogger logger) {
        // Keyed by reference, so two outputs with equal contents are still decoded and sized
        // separately, and one output repeated in the list is loaded once.
        Dictionary<OutputImage, Image<Rgba32>> images = new(ReferenceEqualityComparer.Instance);
        foreach (OutputBase output in print.Output) {
            if (output is not OutputImage outputImage
                || images.ContainsKey(outputImage)) {
                continue;
            }

            Image<Rgba32> image;
            try {
                // Only ImageFormatException and FormatException are skipped; any other failure
                // ends the whole load and the images decoded so far are not disposed.
                image = PrintImageDecoder.Load(outputImage.Image!);
            } catch (Exception ex) when (ex is ImageFormatException or FormatException) {
                // An image that cannot be decoded is skipped, the print still needs
                // to go through
                logger.Warning(ex, "Skipping an image in the print that could not be decoded.");
                continue;
            }

            // Each image is resized once here to the width it will be printed at, so both layout
            // passes see the same final pixel size.
            Size size = PrintImageLayout.CalculateSize(image.Width, image.Height, availableWidth, outputImage.WidthRatio);
            image.Mutate(x => x.Resize(size.Width, size.Height));
            images.Add(outputImage, image);
        }

        return new EmbeddedPrintImages(images);
    }

    /// <summary>
    /// Null means the image was skipped on decode; callers treat it as zero height.
    /// </summary>
    public Image<Rgba32>? Get(OutputImage outputImage) {
        return _images.TryGetValue(outputImage, out Image<Rgba32>? image) ? image : null;
    }

    /// <summary>
    /// The dictionary is cleared after disposing so a later Get returns null instead of a disposed
    /// image.
    /// </summary>
    public void Dispose() {
        foreach (Image<Rgba32> image in _images.Values) {
            image.Dispose();
        }

        _images.Clear();
    }
}
