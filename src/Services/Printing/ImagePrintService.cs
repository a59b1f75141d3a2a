/*
 * Turns a Print into a list of PNG strips, each paired with its height. The public constructor
 * supplies a factory that builds a Skia-based renderer. The internal constructor checks that the
 * resource service holds three required fonts and stores the factory. Each call builds a renderer,
 * renders the print at the given width and hands the rendered image to ToPngStripsAsync, which
 * splits and encodes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.ValueObjects.Printing;

namespace Weltetor.Wildcat.Shared.Services.Printing;

public class ImagePrintService : IImagePrintService
{
    private readonly Func<IPrintImageRenderer> _createRenderer;

    public ImagePrintService(IResourceService resourceService, global::Serilog.ILogger logger)
        : this(resourceService, () => new SkiaSharpPrintImageRenderer(resourceService, logger))
    {
    }

    internal ImagePrintService(IResourceService resourceService, Func<IPrintImageRenderer> createRenderer)
    {
        // A missing font throws ArgumentException when the service is built, so the fault shows up
        // at startup rather than on the first print.
        if (resourceService.Fonts.ContainsKey("EuropaRegular") == false)
        {
            throw new ArgumentException("Missing required font EuropaRegular in resource service");
        }

        if (resourceService.Fonts.ContainsKey("EuropaBold") == false)
        {
            throw new ArgumentException("Missing required font EuropaBold in resource service");
        }

        if (resourceService.Fonts.ContainsKey("EuropaRegularItalic") == false)
        {
            throw new ArgumentException("Missing required font EuropaRegularItalic in resource service");
        }
        
        _createRenderer = createRenderer;
    }

    public async Task<List<Tuple<int, MemoryStream>>> CreateImageFromPrintAsync(
    Print print, 
    int width, 
    int maxHeight, 
    bool rotateImage,
        bool useCompression,
        CancellationToken cancellationToken)
    {
        // The rendered image is disposed only after the awaited strips are complete, because
        // ToPngStripsAsync reads its bitmap.
        using var image = _createRenderer().Render(print, width);
        return await image.ToPngStripsAsync(maxHeight, rotateImage, useCompression, cancellationToken);
    }

}
