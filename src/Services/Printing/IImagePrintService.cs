/*
 * Renders a Print as a list of image streams, each paired with an int, for a given width and
 * maximum height, with options for rotation and compression. IPrintImageRenderer is the internal
 * contract that renders a Print at a given width into one RenderedPrintImage.
 */
using Weltetor.Wildcat.Shared.ValueObjects.Printing;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Services.Printing;

public interface IImagePrintService
{
    public Task<List<Tuple<int, MemoryStream>>> CreateImageFromPrintAsync(
        Print print,
        int width,
        int maxHeight,
        bool rotateImage,
        bool useCompression,
        CancellationToken cancellationToken);
}

internal interface IPrintImageRenderer
{
    public RenderedPrintImage Render(Print print, int width);
}
