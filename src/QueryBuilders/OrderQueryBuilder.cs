/*
 * Builds an ORDER BY list from a comma-separated "column:direction" string. Each known column is
 * mapped to its real column name, and the default column is always appended in descending order as
 * the final tie breaker. A NULLS clause is added unless the column is known to be non-null.
 */
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Constants;
using Weltetor.Wildcat.Shared.Extensions.Orders;
using Weltetor.Wildcat.Shared.Extensions.Filter;

namespace Weltetor.Wildcat.Shared.QueryBuilders
{
  public class OrderQueryBuilder
  {
    public static string Build(string order, Dictionary<string, ColumnDetails> columns, string defaultColumn)
      => Build(order, columns, defaultColumn, false);

    public static string Build(string order, Dictionary<string, ColumnDetails> columns, string defaultColumn, bool defaultColumnNotNull)
    {
      var orderQuery = new List<string>();

      foreach (var o in ToOrderOperations(order))
      {
        // Lookup is by lowercased name, and entries naming an unknown column are dropped without
        // any error.
        if (columns.ContainsKey(o.OrderBy.ToLower()))
        {
          var column = columns[o.OrderBy.ToLower()];
          orderQuery.Add(BuildStatement(column.ColumnName, o.OrderAscending, column.NotNull));
        }
      }

      // The default column counts as non-null when some NotNull column's trimmed name matches it
      // exactly, with case mattering, or when the caller passes defaultColumnNotNull.
      var defaultColumnMatch = !string.IsNullOrWhiteSpace(defaultColumn) &&
        columns != null &&
        columns.Values.Any(column =>
          column?.NotNull == true &&
          string.Equals(column.ColumnName?.Trim(), defaultColumn.Trim(), StringComparison.Ordinal));

      // Always add default column for stable ordering
      orderQuery.Add(BuildStatement(defaultColumn, false, defaultColumnMatch || defaultColumnNotNull));

      return string.Join(", ", orderQuery);
    }

    /// <summary>
    /// Non-null columns get no NULLS clause. Otherwise nulls go first when ascending and last when
    /// descending; for example, ("price", true, false) gives "price ASC NULLS FIRST".
    /// </summary>
    private static string BuildStatement(string columnName, bool ascending, bool notNull)
    {
      var direction = ascending ? "ASC" : "DESC";
      var nullOrdering = notNull
        ? string.Empty
        : ascending
          ? " NULLS FIRST"
          : " NULLS LAST";

      return $"{columnName} {direction}{nullOrdering}";
    }

    private static List<OrderOperation> ToOrderOperations(string order)
    {
      var tuples = new List<OrderOperation>();

      if (order != null)
      {
        foreach (var t in order.Split(","))
        {
          // Entries that do not split into exactly two parts on ":" are ignored. The direction is
          // ascending only when the second part equals SortingConstants.AscendingOrder exactly,
          // and anything else sorts descending.
          if (t.Trim().Split(":").Length == 2)
          {
            tuples.Add(new OrderOperation
            {
              OrderBy = t.Trim().Split(":")[0],
              OrderAscending = t.Trim().Split(":")[1].Equals(SortingConstants.AscendingOrder)
            });
          }
        }
      }

      return tuples;
    }
  }
}
