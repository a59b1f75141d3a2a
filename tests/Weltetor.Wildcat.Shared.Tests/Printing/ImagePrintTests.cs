/*
 * Checks how the image print service renders a Print into PNG strips, both through the sample
 * service's HTTP endpoint and by calling one shared ImagePrintService directly. RenderAsync builds
 * a Print, renders it unrotated and uncompressed with a 10,000-row height limit, and decodes the
 * single strip it expects. InkColumns then finds the outermost dark columns, so the tests can
 * measure alignment and wrapping in pixels. Fonts come from DejavuFonts, which maps the service's
 * font names to DejaVu files on disk.
 */
using System.Net.Http.Json;
using Newtonsoft.Json;
using SkiaSharp;
using Weltetor.Wildcat.Shared.Services;
using Weltetor.Wildcat.Shared.Services.Printing;
using Weltetor.Wildcat.Shared.Tests.StandIns;
using Weltetor.Wildcat.Shared.ValueObjects.Printing;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Printing;

/// <summary>
/// The collection shares the HttpStandInFixture, whose Client sends requests to the sample service
/// in-process.
/// </summary>
[Collection(HttpStandInCollection.Name)]
public class ImagePrintTests(HttpStandInFixture fixture)
{
    private const string Dejavu = "/usr/share/fonts/truetype/dejavu/";
    /// <summary>
    /// All tests share this one static instance, with fonts from DejavuFonts and a logger that
    /// writes nothing.
    /// </summary>
    private static readonly ImagePrintService Service = new(new DejavuFonts(), Serilog.Core.Logger.None);

    [Fact]
    public async Task Sample_service_prints_a_receipt_as_bottom_first_two_bit_strips()
    {
        var print = new Print("Receipt");
        print.Image(Png(200, 100, SKColors.Black));
        print.Text("Wildcat").SetIsEndOfLine(true).SetAlignment(Alignments.Centred).SetStyle(Styles.Bold);
        print.Separator();
        print.Text("Coffee");
        print.Text("3,50").SetIsEndOfLine(true).SetAlignment(Alignments.Right);

        // A maxHeight of 100 is less than the content's total height, so the output must be cut
        // into more than one strip. The body is the Print serialized with Newtonsoft.
        var response = await fixture.Client.PostAsync("/sample/print?width=576&maxHeight=100&rotate=false&compress=true",
            new StringContent(JsonConvert.SerializeObject(print)));
        var strips = await response.EnsureSuccessStatusCode().Content.ReadFromJsonAsync<List<Strip>>();

        // 100 image rows + 30 text + 16 separator + 30 text: the top strip (last) is 100 + 10 overlapping rows.
        Assert.True(strips!.Count >= 2);
        Assert.Equal(110, strips[^1].Height);
        var top = Convert.FromBase64String(strips[^1].Png);
        // In a PNG, byte 24 is the IHDR bit depth and byte 25 the colour type. They follow the
        // 8-byte signature, the chunk's length and type, and the 4-byte width and height.
        Assert.Equal(2, top[24]); // bit depth
        Assert.Equal(3, top[25]); // paletted
        using var bitmap = SKBitmap.Decode(top);
        Assert.Equal((576, 110), (bitmap.Width, bitmap.Height));
        // Column 288 is half of the 576 width, where a centred picture must lie; column 10 is
        // outside it.
        Assert.Equal(SKColors.Black, bitmap.GetPixel(288, 50)); // the centred picture
        Assert.Equal(SKColors.White, bitmap.GetPixel(10, 50));
    }

    [Fact]
    public async Task Text_is_aligned_within_the_margins()
    {
        // The width less both margins (390) is the text area; right alignment takes the margins off once more.
        var left = InkColumns(await RenderAsync(400, p => p.Text("Left side").SetIsEndOfLine(true)));
        var centre = InkColumns(await RenderAsync(400, p => p.Text("Centre").SetIsEndOfLine(true).SetAlignment(Alignments.Centred)));
        var right = InkColumns(await RenderAsync(400, p => p.Text("Right").SetIsEndOfLine(true).SetAlignment(Alignments.Right)));

        Assert.InRange(left.First, 0, 4);
        // The midpoint of the inked columns is expected near 195, which is half of the 390-pixel
        // text area.
        Assert.InRange((centre.First + centre.Last) / 2.0, 192, 198);
        Assert.InRange(right.Last, 376, 381);
    }

    [Fact]
    public async Task Text_wraps_at_the_width_and_shares_a_row_until_end_of_line()
    {
        using var one = await RenderAsync(300, p => p.Text("Total").SetIsEndOfLine(true));
        using var wrapped = await RenderAsync(300, p => p.Text("Kanelbulle med vaniljkräm och pärlsocker, stor").SetIsEndOfLine(true));
        using var paragraphs = await RenderAsync(300, p => p.Text("first\r\nsecond").SetIsEndOfLine(true));
        using var shared = await RenderAsync(300, p =>
        {
            p.Text("Tea");
            p.Text("2,00").SetIsEndOfLine(true).SetAlignment(Alignments.Right);
        });
        using var overlapping = await RenderAsync(300, p =>
        {
            p.Text("A description long enough to fill the row");
            p.Text("9,00").SetIsEndOfLine(true).SetAlignment(Alignments.Right);
        });

        var line = one.Height;
        Assert.True(wrapped.Height >= 2 * line);
        Assert.True(InkColumns(wrapped).Last < 290);
        // The CRLF splits the text into two lines, so the height is about two single lines.
        Assert.InRange(paragraphs.Height, 2 * line - 1, 2 * line); // each layout rounds its height up once
        // Text without end-of-line and the right-aligned amount after it fit on one row, so the
        // height equals one line.
        Assert.Equal(line, shared.Height);
        // When the left text reaches the amount's place, the amount is pushed to a further row.
        Assert.True(overlapping.Height > shared.Height);
    }

    [Fact]
    public async Task Compressed_strips_keep_colour_lightness_and_rotation_turns_the_image()
    {
        // Red (luminance 76) is a dark grey, blue (29) is black.
        var print = new Print("Logo");
        print.Image(Png(100, 50, SKColors.Red)).SetWidthRatio(0.5m);
        print.Image(Png(100, 50, SKColors.Blue)).SetWidthRatio(0.5m);
        // The arguments are width 210, max height 1000, no rotation and compression on. Single()
        // expects both images to fit in one strip, stacked so that row 25 falls in the red one and
        // row 75 in the blue one.
        var strip = (await Service.CreateImageFromPrintAsync(print, 210, 1000, false, true, default)).Single();
        using var bitmap = SKBitmap.Decode(strip.Item2.ToArray());
        // Red comes out as the grey 85,85,85 and not black, so its lightness survives the two-bit
        // reduction.
        Assert.Equal(new SKColor(85, 85, 85), bitmap.GetPixel(105, 25));
        Assert.Equal(SKColors.Black, bitmap.GetPixel(105, 75));

        var rotated = (await Service.CreateImageFromPrintAsync(print, 210, 1000, true, true, default)).Single();
        using var turned = SKBitmap.Decode(rotated.Item2.ToArray());
        // After rotation the blue image's black reaches row 25, where red was.
        Assert.Equal(SKColors.Black, turned.GetPixel(105, 25));
    }

    [Fact]
    public async Task Logos_are_fitted_flattened_and_undecodable_pictures_skipped()
    {
        using var transparent = new SKBitmap(new SKImageInfo(1200, 300, SKColorType.Rgba8888, SKAlphaType.Premul));
        transparent.Erase(SKColors.Transparent);
        using var data = transparent.Encode(SKEncodedImageFormat.Png, 100);

        using var logo = SKBitmap.Decode(ReceiptLogoImageProcessor.ToPrintablePng(data.ToArray()));
        // The logo is scaled to a 576 width, a factor of 0.48, so 300 rows become 144.
        Assert.Equal((576, 144), (logo.Width, logo.Height));
        // The transparent pixels come out white.
        Assert.Equal(SKColors.White, logo.GetPixel(10, 10));
        // The bytes of a bare GIF header cannot be decoded, and the call throws instead of
        // returning data.
        Assert.Throws<PrintImageDecodeException>(() => ReceiptLogoImageProcessor.ToPrintablePng("GIF89a"u8.ToArray()));

        using var skipped = await RenderAsync(300, p =>
        {
            // This base64 is not an image, so the picture is skipped. The print is then as tall as
            // one holding only the text.
            p.Image(Convert.ToBase64String("not an image"u8.ToArray()));
            p.Text("After").SetIsEndOfLine(true);
        });
        using var textOnly = await RenderAsync(300, p => p.Text("After").SetIsEndOfLine(true));
        Assert.Equal(textOnly.Height, skipped.Height);
    }

    [Fact]
    public async Task An_empty_print_still_renders_an_image()
    {
        using var image = await RenderAsync(300, _ => { });

        // A print with no content still yields a bitmap one row high at the requested width.
        Assert.Equal((300, 1), (image.Width, image.Height));
    }

    private static async Task<SKBitmap> RenderAsync(int width, Action<Print> build)
    {
        var print = new Print("Test");
        build(print);
        // With 10,000 as the height limit, the test prints fit in one strip; Single() throws if
        // they do not. The caller must dispose the returned bitmap.
        var strip = (await Service.CreateImageFromPrintAsync(print, width, 10_000, false, false, default)).Single();
        return SKBitmap.Decode(strip.Item2.ToArray());
    }

    private static (int First, int Last) InkColumns(SKBitmap bitmap)
    {
        // A column counts as inked if any pixel in it has a red channel below 128. This calls
        // GetPixel on every pixel.
        var columns = Enumerable.Range(0, bitmap.Width)
            .Where(x => Enumerable.Range(0, bitmap.Height).Any(y => bitmap.GetPixel(x, y).Red < 128)).ToList();
        // First() throws InvalidOperationException if no column is inked, for example on a blank
        // render.
        return (columns.First(), columns.Last());
    }

    /// <summary>
    /// Returns a solid-colour PNG as base64, the form Print.Image takes in these tests.
    /// </summary>
    private static string Png(int width, int height, SKColor colour)
    {
        using var bitmap = new SKBitmap(width, height);
        bitmap.Erase(colour);
        using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
        return Convert.ToBase64String(data.ToArray());
    }

    /// <summary>
    /// The JSON shape of each strip the endpoint returns: its height and its PNG as base64.
    /// </summary>
    private sealed record Strip(int Height, string Png);

    private sealed class DejavuFonts : IResourceService
    {
        public Dictionary<string, string> Images { get; } = new();

        /// <summary>
        /// The font files must exist under the DejaVu directory on the machine that runs the tests.
        /// </summary>
        public Dictionary<string, string> Fonts { get; } = new()
        {
            ["EuropaRegular"] = Dejavu + "DejaVuSans.ttf",
            ["EuropaBold"] = Dejavu + "DejaVuSans-Bold.ttf",
            ["EuropaRegularItalic"] = Dejavu + "DejaVuSans-Oblique.ttf"
        };
    }
}
