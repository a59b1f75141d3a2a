/*
 * Turns property filters into one parenthesized boolean expression for a query. Each emitted
 * clause is followed by the condition type of the filter that produced it. TRUE is returned when
 * no filter applies.
 */
using Weltetor.Wildcat.Shared.Extensions.Filter;
using System.Text;

namespace Weltetor.Wildcat.Shared.QueryBuilders
{
  public class FilterQueryBuilder
  {
    public static string Build(PropertyFilter[]? propertyFilters, Dictionary<string, ColumnDetails> columns)
    {
      // Property filters with a null or empty Filters list are dropped first, so Last() below
      // cannot throw on them and such an entry cannot count as the last property filter.
      propertyFilters = propertyFilters?.Where(pf => pf.Filters != null && pf.Filters.Count > 0).ToArray();

      if (propertyFilters == null || propertyFilters.Length == 0)
      {
        return "TRUE";
      }

      var query = new StringBuilder();
      var clauseEnd = 0;

      var lastPropertyFilter = propertyFilters.Last();
      foreach (var propertyFilter in propertyFilters)
      {
        var lastFilter = propertyFilter.Filters.Last();
        foreach (var filter in propertyFilter.Filters)
        {
          // The lowercased property name must be a key in columns, otherwise this throws
          // KeyNotFoundException; the keys are therefore expected to be lowercase.
          var columnDetails = columns[propertyFilter.Property.ToLower()];
          // A value filter runs only when its value fits the column type, with an int also
          // accepted for an enum column and an int? for a nullable enum column; others are
          // skipped silently.
          if (
            !filter.UseValue ||
            (filter.GetValueType() == Filter.ValueTypeFor(columnDetails.Type) ||
             columnDetails.IsCorrectType(filter.GetValueType())))
          {
            query.Append(filter.Query(propertyFilter.Property, columns[propertyFilter.Property.ToLower()].ColumnName));
            // clauseEnd marks the end of the last clause written. If every later filter is
            // skipped, the connector after that clause is cut off below; for example, A with AND
            // followed by a skipped B gives "a = 1 AND ", which is trimmed back to "a = 1".
            clauseEnd = query.Length;
            if (propertyFilter != lastPropertyFilter || filter != lastFilter)
            {
              query.Append($" {filter.ConditionType} ");
            }
          }
        }
      }

      query.Length = clauseEnd;

      // The query is empty only when every filter was skipped by the type check.
      if (query.Length == 0)
      {
        return "TRUE";
      }

      query.Insert(0, "(");
      query.Append(")");

      return query.ToString();
    }
  }
}
