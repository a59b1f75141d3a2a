namespace Weltetor.Wildcat.Shared.Services.Excel;

/// <summary>
/// The excel data base model.
/// </summary>
public abstract class ExcelDataBaseModel
{
    /// <summary>
    /// Gets or sets the extra data.
    /// </summary>
    public IDictionary<string, string>? ExtraData { get; set; }
}
