namespace Weltetor.Wildcat.Shared.MongoDb.Abstractions;

/// <summary>
/// Marker of a repository that reads <typeparamref name="T"/> from the archive store.
/// </summary>
public interface IArchiveRepository<T>
{
}
