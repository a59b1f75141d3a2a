/*
 * Fluent PDF builder: Create, NewPage and every Add method return IPDFService, so calls can be
 * chained, and Close returns the document as a MemoryStream. Fonts are given either as a size plus
 * bold flag or as a FontValue, and each style has matching overloads. Tables come from a
 * DataTable, which CreateDataTable can supply. Some table overloads accept per-cell font overrides
 * keyed by GridPosition.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Weltetor.Wildcat.Shared.Services.PDF;

#pragma warning disable CA1716
public interface IPDFService : IDisposable
{
    public IPDFService Create();

    public IPDFService Create(
        float leftMargin,
        float rightMargin,
        float topMargin,
        float bottomMargin);

    public IPDFService AddParagraph(
        string text,
        float fontSize,
        bool isBold,
        Alignment alignment,
        float spacingBefore = 0.0F,
        float spacingAfter = 0.0F);

    public IPDFService AddParagraph(
        string text,
        FontValue fontValue,
        Alignment alignment,
        float spacingBefore = 0.0F,
        float spacingAfter = 0.0F);

    public IPDFService AddImage(string imageName);

    public IPDFService AddTable(
        DataTable dataTable,
        float fontSize,
        bool isBold = false,
        float spacingBefore = 0.0F,
        float spacingAfter = 0.0F);

    public IPDFService AddTable(
        DataTable dataTable,
        FontValue fontValue,
        float spacingBefore = 0.0F,
        float spacingAfter = 0.0F);

    /// <summary>
    /// Each override maps a GridPosition to a Tuple holding font size and bold flag, the same pair
    /// as the table's base fontSize and isBold.
    /// </summary>
    public IPDFService AddTable(
        DataTable dataTable,
        float fontSize,
        bool isBold,
        Dictionary<GridPosition, Tuple<float, bool>> overrideFonts,
        float spacingBefore = 0.0F,
        float spacingAfter = 0.0F);

    /// <summary>
    /// FontValue form of the override overload: the base font and each per-cell override are
    /// FontValues rather than size and bold pairs.
    /// </summary>
    public IPDFService AddTable(
        DataTable dataTable,
        FontValue fontValue,
        Dictionary<GridPosition, FontValue> overrideFonts,
        float spacingBefore = 0.0F,
        float spacingAfter = 0.0F);

    /// <summary>
    /// Unlike AddTable, both border overloads take no spacing arguments; instead they take
    /// hasBorders, which defaults to true.
    /// </summary>
    public IPDFService AddTableWithBorders(
        DataTable dataTable,
        float fontSize,
        bool isBold,
        Dictionary<GridPosition, Tuple<float, bool>> overrideFonts,
        bool hasBorders = true);

    public IPDFService AddTableWithBorders(
        DataTable dataTable,
        FontValue fontValue,
        Dictionary<GridPosition, FontValue> overrideFonts,
        bool hasBorders = true);

    public IPDFService NewPage();

    /// <summary>
    /// Returns a DataTable built for the given column count, for use with the AddTable and
    /// AddTableWithBorders overloads.
    /// </summary>
    public DataTable CreateDataTable(int columns);

    public MemoryStream Close();
}
#pragma warning restore CA1716
