using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.MongoDb.Abstractions;

/// <summary>
/// An archived document with its metadata, and also cacheable, versionable and syncable.
/// </summary>
public interface IArchiveModel : ICacheableDto, IVersionableDto, IMongoDbSyncable
{
	IArchiveMetadata ArchiveMetadata { get; set; }

	/// <summary>
	/// When the syncer last wrote this model, kept in the metadata Data under this name.
	/// </summary>
	[System.Text.Json.Serialization.JsonIgnore]
	[Newtonsoft.Json.JsonIgnore]
	DateTime? SyncTime => ArchiveMetadata?.Data?[nameof(SyncTime)]?.GetValue<DateTime>();
}
