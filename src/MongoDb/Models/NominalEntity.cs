using System.Text.Json.Serialization;
using MongoDB.Bson;
using MongoDB.Driver;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.MongoDb.Extensions;

namespace Weltetor.Wildcat.Shared.MongoDb.Models;

/// <summary>
/// Only the Id and the archive metadata of a stored document, read without deserialising it as its
/// model.
/// </summary>
public class NominalEntity
{
    [JsonConstructor]
    public NominalEntity(Guid id, IArchiveMetadata archiveMetadata)
    {
        Id = id;
        ArchiveMetadata = archiveMetadata;
    }

    public Guid Id { get; }

    [JsonPropertyName("_metadata")]
    public IArchiveMetadata ArchiveMetadata { get; }

    public static ProjectionDefinition<T, NominalEntity> BuildProjection<T>()
    {
        return new BsonDocument { { "Id", 1 }, { MongoDbExtensions.MetadataPropertyName, 1 }, { "_id", 0 } };
    }
}
