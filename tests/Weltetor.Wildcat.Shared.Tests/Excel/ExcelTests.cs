/*
 * Rows posted to the sample endpoint come back as a workbook. The Read helper opens it with
 * OpenXml and returns the sheet name and each row's cells. Each cell is a pair of its text and
 * whether it is typed as a number. A second test calls OpenXmlExcelService directly to check that
 * two exports return separate streams.
 */
using System.Net.Http.Json;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Weltetor.Wildcat.Shared.Services.Excel;
using Weltetor.Wildcat.Shared.Tests.StandIns;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Excel;

[Collection(HttpStandInCollection.Name)]
public class ExcelTests(HttpStandInFixture fixture)
{
    [Fact]
    public async Task Sample_service_exports_rows_with_ordered_and_extra_columns()
    {
        // The rows have different extraData keys, so the columns must be built from the union of
        // keys across all rows.
        var response = await fixture.Client.PostAsJsonAsync("/sample/excel?sheet=Orders", new object[]
        {
            new { name = "Coffee", number = 1, amount = 3.5m, extraData = new Dictionary<string, string> { ["Waiter"] = "Bo" } },
            new { name = "Tea", number = 2, amount = 2m, extraData = new Dictionary<string, string> { ["Table"] = "4" } }
        });

        var rows = Read(new MemoryStream(await response.EnsureSuccessStatusCode().Content.ReadAsByteArrayAsync()), out var sheet);
        Assert.Equal("Orders", sheet);
        // The fixed columns come first, and the extraData keys follow. Table comes before Waiter
        // even though the first row has only Waiter.
        Assert.Equal(["Number", "Name", "Amount", "Table", "Waiter"], rows[0].Select(c => c.Value));
        // A row without a key gets an empty cell. Only the Number column is typed numeric; Amount
        // is written as text "3.5".
        Assert.Equal([("1", true), ("Coffee", false), ("3.5", false), ("", false), ("Bo", false)], rows[1].Select(c => (c.Value, c.Number)));
        // The decimal 2 is written as "2", with no trailing zeros.
        Assert.Equal(["2", "Tea", "2", "4", ""], rows[2].Select(c => c.Value));
    }

    [Fact]
    public void Each_export_gets_its_own_stream()
    {
        using var service = new OpenXmlExcelService();
        using var first = service.CreateExcelFile(new[] { new SampleExportRow { Name = "First" } }, "One");
        // Both streams stay open together, so reading the first after the second is created would
        // expose any shared or reused stream.
        using var second = service.CreateExcelFile(new[] { new SampleExportRow { Name = "Second" } }, "Two");

        // Row 0 is the header. [1][1] is the second cell of the first data row, where Name landed
        // in the endpoint test.
        Assert.Equal("First", Read(first, out _)[1][1].Value);
        Assert.Equal("Second", Read(second, out _)[1][1].Value);
    }

    private static List<List<(string Value, bool Number)>> Read(Stream stream, out string sheetName)
    {
        // The workbook is opened read-only, straight from the stream it was given.
        using var document = SpreadsheetDocument.Open(stream, false);
        sheetName = document.WorkbookPart!.Workbook.Descendants<Sheet>().Single().Name!;
        // A cell with no CellValue reads as "". A cell counts as numeric only when its DataType is
        // Number, so untyped cells read as false.
        return document.WorkbookPart.WorksheetParts.Single().Worksheet.Descendants<Row>()
            .Select(r => r.Elements<Cell>().Select(c => (c.CellValue?.Text ?? "", c.DataType?.Value == CellValues.Number)).ToList())
            .ToList();
    }
}
