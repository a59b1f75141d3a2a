using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Reflection;
using Weltetor.Wildcat.Shared.Attributes;

namespace Weltetor.Wildcat.Shared.Services.Excel;

/// <summary>
/// Builds a single-sheet workbook into one stream the service owns, so the returned stream stays
/// valid only until this service is disposed.
/// </summary>
public class OpenXmlExcelService : IExcelService, IDisposable
{
    private readonly MemoryStream _stream = new();

    public MemoryStream CreateExcelFile<T>(IEnumerable<T> data, string sheetName) where T : ExcelDataBaseModel
    {
        // Disposing the document flushes the package into _stream, so the position reset below
        // must come after this block.
        using (SpreadsheetDocument spreadsheetDocument =
               SpreadsheetDocument.Create(_stream, SpreadsheetDocumentType.Workbook))
        {
            WorkbookPart workbookPart = spreadsheetDocument.AddWorkbookPart();
            workbookPart.Workbook = new Workbook();

            WorksheetPart worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
            worksheetPart.Worksheet = new Worksheet(new SheetData());

            Sheets sheets = spreadsheetDocument.WorkbookPart.Workbook.AppendChild(new Sheets());
            Sheet sheet = new Sheet()
            {
                Id = spreadsheetDocument.WorkbookPart.GetIdOfPart(worksheetPart),
                SheetId = 1,
                Name = sheetName
            };
            sheets.Append(sheet);

            SheetData sheetData = worksheetPart.Worksheet.GetFirstChild<SheetData>();

            // Fixed columns come first, ordered by DisplayAttribute.Order; properties without it
            // sort last with int.MaxValue, and ExtraData is left out because its keys become their
            // own columns.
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

            // Every key seen in any row's ExtraData becomes a column, sorted by name, so rows
            // missing a key still line up under the same header.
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
                    // Only int properties are written as numbers; every other type, including
                    // decimals and dates, is written as its ToString text.
                    CellValues cellType = prop.PropertyType == typeof(int)
                        ? CellValues.Number
                        : CellValues.String;
                    row.Append(new Cell { CellValue = new CellValue(value?.ToString()), DataType = cellType });
                }
                foreach (var key in dynamicKeys)
                {
                    string? value;
                    // A row without ExtraData or without this key gets an empty cell, which keeps
                    // later cells under the right header.
                    if (item.ExtraData == null || !item.ExtraData.TryGetValue(key, out value))
                    {
                        value = string.Empty;
                    }
                    row.Append(new Cell { CellValue = new CellValue(value ?? string.Empty), DataType = CellValues.String });
                }
                sheetData.Append(row);
            }

            workbookPart.Workbook.Save();
        }

        // Rewinds so the caller can read the file from the start.
        _stream.Position = 0;
        return _stream;
    }

    #region IDispoable
    /// <summary>
    /// Only the stream is owned here; there is no finalizer, so the disposing flag only guards the
    /// managed release.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            _stream?.Dispose();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion
}
