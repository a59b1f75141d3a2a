using MongoDB.Driver;
using Weltetor.Wildcat.Shared.MongoDb.Migrations;

namespace Weltetor.Wildcat.Shared.MongoDb;

/// <summary>
/// One registered collection or view: the model type, the collection it lives in, whether it may be
/// written, whether it is known to exist, the flags for its next full sync and an optional view
/// projection.
/// </summary>
public class MongoDbTypeRegistration
{
    private readonly object? _projection;
    private volatile bool _exists;

    public MongoDbTypeRegistration(Type type, string collectionName, bool isReadonly, object? projection = null)
    {
        Type = type;
        CollectionName = collectionName;
        IsReadonly = isReadonly;
        _projection = projection;
    }

    public Type Type { get; }

    public string CollectionName { get; }

    public bool IsReadonly { get; }

    public bool Exists => _exists;

    public MongoDbSyncFlags SyncFlags { get; set; }

    public void SetExists() => _exists = true;

    /// <summary>
    /// The projection given at registration as a find projection, or null (whole documents).
    /// </summary>
    public ProjectionDefinition<T, T>? GetProjection<T>()
    {
        return _projection is ProjectionDefinition<T> projection ? new SameTypeProjection<T>(projection) : null;
    }

    /// <summary>
    /// A projection whose result is read with the document's own serializer.
    /// </summary>
    private sealed class SameTypeProjection<T>(ProjectionDefinition<T> projection) : ProjectionDefinition<T, T>
    {
        public override RenderedProjectionDefinition<T> Render(RenderArgs<T> args) => new(projection.Render(args), args.DocumentSerializer);
    }
}
