/*
 * Combines meta property filters that all target one column into a single parenthesized
 * expression. Clauses are joined with each meta filter's condition type, and null or empty input
 * gives TRUE.
 */
using System.Text;
using Weltetor.Wildcat.Shared.Extensions.MetaFilter;

namespace Weltetor.Wildcat.Shared.QueryBuilders
{
    public class MetaFilterQueryBuilder
    {
        public static string Build(MetaPropertyFilter[]? metaPropertyFilters, string columnName)
        {
            if (metaPropertyFilters == null || metaPropertyFilters.Length == 0)
            {
                return "TRUE";
            }

            var query = new StringBuilder();
            var lastPorpertyFilter = metaPropertyFilters.Last();
            foreach (var propertyFilter in metaPropertyFilters)
            {
                var metaFilters = propertyFilter.MetaFilters;
                // Every MetaFilters list must contain at least one item, because Last() throws on
                // an empty sequence.
                var lastMetaFilter = metaFilters.Last();

                foreach (var metaFilter in metaFilters)
                {
                    query.Append(metaFilter.Query(propertyFilter.Property, columnName));
                    // A connector follows every clause except the final clause of the final
                    // property filter.
                    if (propertyFilter != lastPorpertyFilter || metaFilter != lastMetaFilter)
                    {
                        query.Append($" {metaFilter.ConditionType} ");
                    }
                }


            }
            // The query is still empty only when every Query call returned an empty string.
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
