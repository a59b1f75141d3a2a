/*
 * Extension methods that produce SQL fragments for text search, location radius, ordering and
 * filtering. The ordering and filter methods forward to the builders in QueryBuilders, while
 * search and location build their SQL here.
 */
using System.Globalization;
using Weltetor.Wildcat.Shared.Enums.Filters;
using Weltetor.Wildcat.Shared.Extensions.Filter;
using Weltetor.Wildcat.Shared.Extensions.MetaFilter;
using Weltetor.Wildcat.Shared.QueryBuilders;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Extensions;

public static class QueryExtensions
{
    public static string ToSearchQuery(this string searchTerm, string propertyName)
    {
        // searchTerm is the name of a SQL parameter, not its value. The fragment is true when that
        // parameter is empty or null (null = '' is null, and null IS NOT FALSE is true), or when
        // the property text contains it case-insensitively. Backslash is the LIKE escape
        // character.
        return $@"(@{searchTerm} = '' IS NOT FALSE OR LOWER({propertyName}::TEXT) LIKE LOWER(@{searchTerm} || '%') ESCAPE '\' OR LOWER({propertyName}::TEXT) LIKE LOWER('%' || @{searchTerm} || '%') ESCAPE '\')";
    }

    public static string ToLocationQuery(this long radius, decimal longitude, decimal latitude)
    {
        // A coordinate equal to zero or decimal.MinValue counts as absent, and the fragment
        // becomes TRUE, so the location condition has no effect.
        if (longitude == decimal.MinValue || longitude == decimal.Zero || latitude == decimal.MinValue || latitude == decimal.Zero)
            return " TRUE";

        // Invariant culture keeps a dot as the decimal separator. PostGIS ST_DistanceSphere gives
        // metres, so radius is compared in metres. The fragment refers to the Outlet table, so the
        // surrounding query must include it.
        return $"ST_DistanceSphere(st_makepoint(\"Outlet\".\"Longitude\",  \"Outlet\".\"Latitude\"),st_makepoint({longitude.ToString(CultureInfo.InvariantCulture)}, {latitude.ToString(CultureInfo.InvariantCulture)})) <= {radius.ToString(CultureInfo.InvariantCulture)}";
    }

    public static string ToOrderQuery(this string order, Dictionary<string, ColumnDetails> columns, string defaultColumn)
    {
        return OrderQueryBuilder.Build(order, columns, defaultColumn);
    }

    public static string ToFilterQuery(this PropertyFilter[] propertyFilters, Dictionary<string, ColumnDetails> columns)
    {
        return FilterQueryBuilder.Build(propertyFilters, columns);
    }

    public static string ToOrderQuery(this string order, Dictionary<string, ColumnDetails> columns, string defaultColumn, bool defaultColumnNotNull)
    {
        return OrderQueryBuilder.Build(order, columns, defaultColumn, defaultColumnNotNull);
    }

    public static string ToMetaFilterQuery(this MetaPropertyFilter[] metaPropertyFilters, string columnName)
    {
        return MetaFilterQueryBuilder.Build(metaPropertyFilters, columnName);
    }
}
