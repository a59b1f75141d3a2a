/*
 * Names the renderer selected by the PrintImageRendering:Renderer setting.
 */
namespace Weltetor.Wildcat.Shared.Services.Printing;

public enum PrintImageRenderer {
    ImageSharp,
    Shadow,
    SkiaSharp,
}
