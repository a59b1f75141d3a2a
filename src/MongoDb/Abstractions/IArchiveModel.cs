using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.MongoDb.Abstractions;

/// <summary>
/// An archived document with its metadata, and also cacheable, versionable and syncable.
/// </summary>
public interface IArchiveModel : ICacheableDto, IVersionableDto, IMongoDbSyncable
{
	IArchiveMetadata ArchiveMetadata { get; set; }
}
