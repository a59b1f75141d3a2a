/*
 * Builds an in-memory Excel file on one named sheet from ExcelDataBaseModel rows.
 */
namespace Weltetor.Wildcat.Shared.Services.Excel;

public interface IExcelService
{
    public MemoryStream CreateExcelFile<T>(
        IEnumerable<T> data,
        string sheetName)
        where T : ExcelDataBaseModel;
}
