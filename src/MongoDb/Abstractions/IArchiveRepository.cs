namespace Weltetor.Wildcat.Shared.MongoDb.Abstractions;

/// <summary>
/// A repository that reads T from the archive store.
/// </summary>
public interface IArchiveRepository<T>
{
}
