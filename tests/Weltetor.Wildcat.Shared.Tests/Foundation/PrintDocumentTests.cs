/*
 * A receipt Print is built with the fluent output calls and round-tripped through Newtonsoft JSON
 * and through protobuf-net, and each result must equal the original. The JSON test also checks
 * that each output comes back as its concrete subtype. A JSON output with an unmapped OutputType
 * must be refused.
 */
using Newtonsoft.Json;
using ProtoBuf;
using Weltetor.Wildcat.Shared.ValueObjects.Printing;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Foundation;

public class PrintDocumentTests
{
    private static Print Receipt()
    {
        var print = new Print("Receipt");
        print.SetOpenCashBox(true);
        print.Text("Krog AB").SetStyle(Styles.Bold).SetHeight(Heights.DoubleHeight).SetWidths(Widths.DoubleWidth)
            .SetAlignment(Alignments.Centred).SetIsEndOfLine(true);
        print.Separator();
        // No end-of-line flag is set, so the amount that follows belongs on the same line. Index 2
        // is checked for exactly that.
        print.Text("Total");
        print.Text("125,00").SetAlignment(Alignments.Right).SetIsEndOfLine(true);
        print.NewLine();
        // The image is passed as a base64 string and must come back as the original bytes at index
        // 5.
        print.Image(Convert.ToBase64String(new byte[] { 1, 2, 3 })).SetWidthRatio(0.5m);
        return print;
    }

    [Fact]
    public void A_print_written_as_json_reads_back_through_the_output_converter()
    {
        var print = Receipt();
        // Output holds base-typed items, so reading it back depends on the output converter
        // choosing each subtype. Index 1 must come back as a separator, not just as the base type.
        var read = JsonConvert.DeserializeObject<Print>(JsonConvert.SerializeObject(print))!;

        Assert.Equal(print, read);
        Assert.IsType<OutputSeparator>(read.Output[1]);
        var title = Assert.IsType<OutputText>(read.Output[0]);
        Assert.Equal((Styles.Bold, Alignments.Centred, true), (title.Style, title.Alignment, title.IsEndOfLine));
        Assert.False(((OutputText)read.Output[2]).IsEndOfLine);
        Assert.Equal(new byte[] { 1, 2, 3 }, Assert.IsType<OutputImage>(read.Output[5]).Image);
    }

    [Fact]
    public void A_print_survives_protobuf()
    {
        var print = Receipt();
        using var stream = new MemoryStream();
        Serializer.Serialize(stream, print);
        // The stream is rewound, or Deserialize would start at the end and read nothing.
        stream.Position = 0;

        Assert.Equal(print, Serializer.Deserialize<Print>(stream));
    }

    [Fact]
    public void An_unknown_output_type_is_refused()
    {
        var json = "{\"Type\":\"Receipt\",\"Output\":[{\"OutputType\":9}]}";
        // An OutputType the converter does not know raises NotSupportedException rather than being
        // skipped.
        Assert.Throws<NotSupportedException>(() => JsonConvert.DeserializeObject<Print>(json));
    }
}
