#nullable enable

namespace Weltetor.Wildcat.Shared.Services.Printing {
    public class PrintImageRenderingOptions {
        /// <summary>
        /// The renderer that turns a print into the images that are sent to the printer.
        /// </summary>
        public PrintImageRenderer Renderer { get; set; }

        /// <summary>
        /// The part, in percent, of the printed ink that is allowed to differ between the two renderers.
        /// </summary>
        public double ShadowWarningPercent { get; set; } = 5;
    }
}
