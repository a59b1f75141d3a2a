/*
 * Builds WHERE and ORDER BY fragments with the shared list-query extensions and runs them on a
 * real PostgreSQL table. Each test instance creates its own schema holding one Outlet table with
 * three rows and puts that schema first on the search path, so unqualified names resolve there.
 * The schema is dropped with its contents afterwards. Filters, meta filters, search, ordering and
 * location queries are judged by the names of the rows they select.
 */
using Npgsql;
using Weltetor.Wildcat.Shared.Constants;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Extensions;
using Weltetor.Wildcat.Shared.Extensions.Filter;
using Weltetor.Wildcat.Shared.Extensions.MetaFilter;
using Xunit;

namespace Weltetor.Wildcat.Shared.Tests.Foundation;

/// <summary>
/// Runs the SQL that the list-query builders produce, with their parameters, on the PostgreSQL that .ci/run starts.
/// </summary>
public class ListQueryTests : IAsyncLifetime
{
    /// <summary>
    /// An environment variable overrides the local default server.
    /// </summary>
    private static readonly string ConnectionString = Environment.GetEnvironmentVariable("WILDCAT_TEST_POSTGRES")
        ?? "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres;Database=postgres";

    /// <summary>
    /// Maps each filter or order key to its SQL column and value type; state and optionalstate
    /// point at the same column as a plain and a nullable enum.
    /// </summary>
    private static readonly Dictionary<string, ColumnDetails> Columns = new()
    {
        ["name"] = new ColumnDetails<string>("\"Outlet\".\"Name\"", ignoreCase: true),
        ["total"] = new ColumnDetails<decimal>("\"Outlet\".\"Total\"") { NotNull = true },
        ["state"] = new ColumnDetails<OpeningHoursStates>("\"Outlet\".\"State\""),
        ["optionalstate"] = new ColumnDetails<OpeningHoursStates?>("\"Outlet\".\"State\""),
        ["salesourceid"] = new ColumnDetails<Guid?>("\"Outlet\".\"SaleSourceId\""),
    };

    /// <summary>
    /// An eight-character random suffix keeps concurrent instances from sharing a schema.
    /// </summary>
    private readonly string _schema = "q" + Guid.NewGuid().ToString("N")[..8];
    private NpgsqlDataSource _dataSource = null!;

    public async Task InitializeAsync()
    {
        // public stays on the search path after the test schema, which the location test needs for
        // PostGIS created in public.
        _dataSource = new NpgsqlDataSourceBuilder(ConnectionString + $";Search Path={_schema},public").Build();
        await Execute($"CREATE SCHEMA {_schema}");
        await Execute("CREATE TABLE \"Outlet\" (\"Name\" text, \"Total\" numeric NOT NULL, \"State\" int, \"SaleSourceId\" uuid, \"Meta\" jsonb, \"Longitude\" numeric, \"Latitude\" numeric)");
        // Södermalm has total 100, state 0 and the order-app source; Solna has 250, state 1 and an
        // empty Guid; Göteborg has 40, state 0 and no source. Only the first two rows carry a
        // table value in Meta.
        await Execute("INSERT INTO \"Outlet\" VALUES (@n1, 100, 0, @s1, '{\"tags\":[\"vip\"],\"table\":\"7\"}', 18.06, 59.33), (@n2, 250, 1, @s2, '{\"table\":\"12\"}', 18.07, 59.34), (@n3, 40, 0, NULL, '{}', 11.97, 57.70)",
            ("n1", "Södermalm"), ("n2", "Solna"), ("n3", "Göteborg"), ("s1", SaleSources.OrderAppId), ("s2", Guid.Empty));
    }

    public async Task DisposeAsync()
    {
        // CASCADE drops the table together with the schema.
        await Execute($"DROP SCHEMA {_schema} CASCADE");
        await _dataSource.DisposeAsync();
    }

    private async Task Execute(string sql, params (string Name, object Value)[] parameters)
    {
        await using var command = _dataSource.CreateCommand(sql);
        foreach (var (name, value) in parameters) command.Parameters.AddWithValue(name, value);
        await command.ExecuteNonQueryAsync();
    }

    /// <summary>
    /// where and order are spliced into the SQL as text, while values go in only as named
    /// parameters.
    /// </summary>
    private async Task<List<string>> Names(string where, string order, IEnumerable<(string Name, object Value)> parameters)
    {
        await using var command = _dataSource.CreateCommand($"SELECT \"Name\" FROM \"Outlet\" WHERE {where} ORDER BY {order}");
        foreach (var (name, value) in parameters) command.Parameters.AddWithValue(name, value);
        var names = new List<string>();
        await using var reader = await command.ExecuteReaderAsync();
        while (await reader.ReadAsync()) names.Add(reader.GetString(0));
        return names;
    }

    private static PropertyFilter[] Filters(params (string Property, string[] Values)[] filters) =>
        filters.Select(f => PropertyFilter.Create(f.Property, f.Values, Columns[f.Property])).ToArray();

    /// <summary>
    /// Only conditions that use a value produce a parameter, named by ParameterName with the
    /// property so it matches the placeholder in the generated query.
    /// </summary>
    private static IEnumerable<(string, object)> Parameters(PropertyFilter[] filters) =>
        filters.SelectMany(p => p.Filters.Where(f => f.UseValue).Select(f => (f.ParameterName(p.Property), f.GetValue())));

    private static IEnumerable<(string, object)> MetaParameters(MetaPropertyFilter[] filters) =>
        filters.SelectMany(p => p.MetaFilters.Select(f => (f.ParameterName(p.Property), f.GetValue()!)));

    [Fact]
    public async Task Filter_order_search_and_meta_queries_run_on_postgres()
    {
        var filters = Filters(("name", new[] { "bw:s" }), ("total", new[] { "gte:50" }), ("state", new[] { "in:0,1" }));
        var where = filters.ToFilterQuery(Columns);
        var order = "total:asc".ToOrderQuery(Columns, "\"Outlet\".\"Name\"");

        // bw:s keeps names starting with s in any case, gte:50 drops Göteborg at 40, and in:0,1
        // keeps both states; ordered by total ascending, 100 comes before 250.
        Assert.Equal(new[] { "Södermalm", "Solna" }, await Names(where, order, Parameters(filters)));

        var search = "term".ToSearchQuery("\"Outlet\".\"Name\"");
        // The search term matches only the name containing teb.
        Assert.Equal(new[] { "Göteborg" }, await Names(search, order, new[] { ("term", (object)"teb") }));

        var meta = new[] { MetaPropertyFilter.Create("table", new[] { "in:7,12" }) };
        // The meta key table must be 7 or 12, which only the first two rows have.
        Assert.Equal(new[] { "Södermalm", "Solna" }, await Names(meta.ToMetaFilterQuery("\"Meta\""), order, MetaParameters(meta)));
    }

    [Fact]
    public async Task Filter_rules_or_conditions_sale_source_names_and_unconvertible_values()
    {
        var filters = Filters(("total", new[] { "lt:50:or" }), ("salesourceid", new[] { "in:orderapp" }));
        // lt:50:or joins the total rule with OR: Göteborg passes at 40, Södermalm passes by the
        // source named orderapp, and Solna fails both.
        Assert.Equal(new[] { "Göteborg", "Södermalm" }, await Names(filters.ToFilterQuery(Columns), "\"Name\"", Parameters(filters)));
        var meta = new[] { MetaPropertyFilter.Create("table", new[] { "in:12:or" }), MetaPropertyFilter.Create("tags", new[] { "in:vip" }) };
        // Table 12 OR tag vip selects Solna and Södermalm.
        Assert.Equal(new[] { "Solna", "Södermalm" }, await Names(meta.ToMetaFilterQuery("\"Meta\""), "\"Name\"", MetaParameters(meta)));

        // A value that cannot convert and an unknown operator both drop out, leaving the condition
        // TRUE.
        Assert.Equal("TRUE", Filters(("total", new[] { "gt:abc", "nonsense:1" })).ToFilterQuery(Columns));
        // The unknown order key is skipped and the default column is appended as DESC NULLS LAST;
        // the not-null total column gets no NULLS clause.
        Assert.Equal("\"Outlet\".\"Total\" DESC, \"Outlet\".\"Name\" DESC NULLS LAST",
            "total:desc,unknown:asc".ToOrderQuery(Columns, "\"Outlet\".\"Name\""));
    }

    [Fact]
    public async Task Nullable_enum_column_filters_by_its_int_values()
    {
        var greater = Filters(("optionalstate", new[] { "gt:0" }));
        // gt:0 on the nullable enum compares its int value, so only Solna with state 1 passes.
        Assert.Equal(new[] { "Solna" }, await Names(greater.ToFilterQuery(Columns), "\"Name\"", Parameters(greater)));

        var any = Filters(("optionalstate", new[] { "in:0,1" }));
        // in:0,1 keeps all three rows.
        Assert.Equal(new[] { "Göteborg", "Solna", "Södermalm" }, await Names(any.ToFilterQuery(Columns), "\"Name\"", Parameters(any)));
    }

    [Fact]
    public async Task Location_query_measures_metres_with_postgis()
    {
        // The test ends without checking anything when the extension cannot be created.
        try
        {
            await Execute("CREATE EXTENSION IF NOT EXISTS postgis SCHEMA public");
        }
        catch (PostgresException)
        {
            return; // PostGIS is not installed on this server
        }

        // Within 5000 metres of the point between the first two rows both match, while Göteborg
        // lies far outside.
        var near = 5000L.ToLocationQuery(18.065m, 59.335m);
        Assert.Equal(new[] { "Solna", "Södermalm" }, await Names(near, "\"Name\"", Array.Empty<(string, object)>()));
        // With longitude zero the builder returns an always-true condition instead of a distance
        // check.
        Assert.Equal(" TRUE", 5000L.ToLocationQuery(0m, 59.335m));
    }
}
