using MongoDB.Driver;

namespace Weltetor.Wildcat.Shared.MongoDb;

/// <summary>
///     Provides index data structure.
/// </summary>
public class MongoDbIndexData
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="MongoDbIndexData"/> class.
    /// </summary>
    /// <param name="indexName">The index custom name.</param>
    /// <param name="fieldName">The field name on index.</param>
    /// <param name="direction">The index field sorting.</param>
    /// <param name="unique">Whether the index should apply a unique rule.</param>
    public MongoDbIndexData(string indexName, string fieldName, SortDirection direction = SortDirection.Ascending, bool unique = false)
    {
        // By default the index is ascending and not unique.
        IndexName = indexName;
        FieldName = fieldName;
        Unique = unique;
        Direction = direction;
    }

    /// <summary>
    /// Gets the custom index name.
    /// </summary>
    public string IndexName { get; }

    /// <summary>
    ///     Gets the field name on index.
    /// </summary>
    public string FieldName { get; }

    /// <summary>
    ///     Gets a value indicating whether the index enforce a uniqueness.
    /// </summary>
    public bool Unique { get; }

    /// <summary>
    ///     Gets the index disposition.
    /// </summary>
    /// <remarks>Ascending ot Descending.</remarks>
    public SortDirection Direction { get; }
}
