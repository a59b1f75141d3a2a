/*
 * Immutable model of a client registered to an outlet, kept in MongoDB and cached in Redis. It
 * links to its outlet, an optional client group, an optional POS printer and an optional license
 * by id, and carries a name, client key, client type and sub-type. It also embeds the printers the
 * client has discovered and its key/value settings. The JSON constructor stores every argument
 * without checks, and only ArchiveMetadata is settable afterwards.
 */
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.OutletClients;
/// <summary>
/// The MongoDB entry uses the class name at model version 1.3. The Redis entry uses the literal
/// "Outlet" as its collection name, expires after 3600 seconds (one hour) and has its own version,
/// 1.0.
/// </summary>
[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = nameof(OutletClient), Version = "1.3")]
[DatabaseModelProperties(DatabaseType.Redis, CollectionName = "Outlet", TimeToLiveSeconds = 3600, Version = "1.0")]
public class OutletClient : ICacheableDto, IVersionableDto, IArchiveModel
{
    #region ctor

    [JsonConstructor]
    public OutletClient(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid outletId,
        string name,
        Guid? outletClientGroupId,
        ClientTypes outletClientType,
        string clientKey,
        DateTime? deleted,
        IReadOnlyCollection<DiscoveredPrinter> discoveredPrinters,
        Guid? posPrinterId,
        SubClientTypes subClientType,
        IReadOnlyCollection<OutletClientSettings> settings,
        Guid? licenseId)
    {
        Id = id;
        Created = created;
        Modified = modified;
        OutletId = outletId;
        Name = name;
        OutletClientGroupId = outletClientGroupId;
        OutletClientType = outletClientType;
        ClientKey = clientKey;
        Deleted = deleted;
        DiscoveredPrinters = discoveredPrinters;
        PosPrinterId = posPrinterId;
        SubClientType = subClientType;
        Settings = settings;
        LicenseId = licenseId;
    }
    #endregion ctor

    /// <summary>
    /// The private parameterless constructor leaves every property at its default value, so the
    /// strings and both collections are null.
    /// </summary>
    private OutletClient()
    {
    }

    #region Properties
    public Guid Id { get; }
    public DateTime Created { get; }
    public DateTime Modified { get; }
    public Guid OutletId { get; }
    public string Name { get; }
    public Guid? OutletClientGroupId { get; }
    public ClientTypes OutletClientType { get; }
    public string ClientKey { get; }
    public DateTime? Deleted { get; }
    public IReadOnlyCollection<DiscoveredPrinter> DiscoveredPrinters { get; }
    public Guid? PosPrinterId { get; }
    public SubClientTypes SubClientType { get; }
    public IReadOnlyCollection<OutletClientSettings> Settings { get; }
    public Guid? LicenseId { get; }

    #endregion

    public IArchiveMetadata ArchiveMetadata { get; set; }
}
