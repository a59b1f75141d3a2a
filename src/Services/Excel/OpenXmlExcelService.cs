/*
 * Writes a sequence of ExcelDataBaseModel items to a single-sheet workbook in memory. The columns
 * are the type's public properties except ExtraData, sorted by Display order, followed by every
 * ExtraData key found in any item, sorted by key. The first row holds the column names, and each
 * item then fills one row in the same column order. The stream is rewound before it is returned.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Reflection;
using Weltetor.Wildcat.Shared.Attributes;

namespace Weltetor.Wildcat.Shared.Services.Excel;

/// <summary>
/// Builds a single-sheet workbook into a new stream for each call; the caller owns it.
/// </summary>
public class OpenXmlExcelService : IExcelService, IDisposable
{
    public MemoryStream CreateExcelFile<T>(IEnumerable<T> data, string sheetName) where T : ExcelDataBaseModel
    {
        var stream = new MemoryStream();
        // Disposing the document flushes the package into the stream, so the position reset below
        // must come after this block.
        using (SpreadsheetDocument spreadsheetDocument =
               SpreadsheetDocument.Create(stream, SpreadsheetDocumentType.Workbook))
        {
            WorkbookPart workbookPart = spreadsheetDocument.AddWorkbookPart();
            workbookPart.Workbook = new Workbook();

            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            worksheetPart.Worksheet = new Worksheet(new SheetData());

            // The Sheets collection links the single worksheet part to the workbook through its
            // relationship id, with SheetId 1.
            Sheets sheets = spreadsheetDocument.WorkbookPart.Workbook.AppendChild(new Sheets());
            Sheet sheet = new Sheet()
            {
                Id = spreadsheetDocument.WorkbookPart.GetIdOfPart(worksheetPart),
                SheetId = 1,
                Name = sheetName
            };
            sheets.Append(sheet);

            SheetData sheetData = worksheetPart.Worksheet.GetFirstChild<SheetData>();

            // Properties without a Display attribute sort after those with one because they get
            // int.MaxValue. OrderBy is stable, so ties keep the order in which GetProperties
            // returned them.
            var properties = typeof(T).GetProperties()
                .Where(prop => prop.Name != nameof(ExcelDataBaseModel.ExtraData))
                .Select(prop => new
                {
                    Property = prop,
                    DisplayOrder = prop.GetCustomAttribute<DisplayAttribute>()?.Order ?? int.MaxValue
                })
                .OrderBy(p => p.DisplayOrder)
                .Select(p => p.Property)
                .ToArray();

            // data is enumerated here and again in the row loop, so a lazy sequence runs twice and
            // must give the same items both times. Keys are sorted with the default string
            // comparer.
            var dynamicKeys = data
                .Where(item => item.ExtraData != null)
                .SelectMany(item => item.ExtraData!.Keys)
                .Distinct()
                .OrderBy(key => key)
                .ToArray();

            // Header
            Row headerRow = new Row();
            foreach (var prop in properties)
            {
                headerRow.Append(new Cell { CellValue = new CellValue(prop.Name), DataType = CellValues.String });
            }
            foreach (var key in dynamicKeys)
            {
                headerRow.Append(new Cell { CellValue = new CellValue(key), DataType = CellValues.String });
            }
            sheetData.Append(headerRow);

            // Rows
            foreach (var item in data)
            {
                Row row = new Row();
                foreach (var prop in properties)
                {
                    var value = prop.GetValue(item);
                    // Only int properties become numeric cells. Every other type, including other
                    // numbers and dates, is written as text through ToString; for example, an int
                    // 42 is stored as the number 42, while a decimal 1.5 is stored as text.
                    CellValues cellType = prop.PropertyType == typeof(int)
                        ? CellValues.Number
                        : CellValues.String;
                    row.Append(new Cell { CellValue = new CellValue(value?.ToString()), DataType = cellType });
                }
                foreach (var key in dynamicKeys)
                {
                    string? value;
                    // A null ExtraData or a missing key writes an empty cell, so later values stay
                    // under their own headers.
                    if (item.ExtraData == null || !item.ExtraData.TryGetValue(key, out value))
                    {
                        value = string.Empty;
                    }
                    row.Append(new Cell { CellValue = new CellValue(value ?? string.Empty), DataType = CellValues.String });
                }
                sheetData.Append(row);
            }

            // The workbook is saved before the document is disposed, so the saved content is what
            // gets written into the stream.
            workbookPart.Workbook.Save();
        }

        // The stream is rewound so the caller reads the workbook from its start.
        stream.Position = 0;
        return stream;
    }

    #region IDisposable
    /// <summary>
    /// The streams belong to the callers, so the service holds nothing to release.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion
}
