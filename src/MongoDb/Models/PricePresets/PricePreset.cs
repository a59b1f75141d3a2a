/*
 * Immutable MongoDB model of a tenant's price preset. It holds a name with localized variants, the
 * order format and client app types it targets, a flag for showing it as a label in order apps and
 * a flag for having availability hours. It also holds a soft-delete timestamp, the availability
 * hours and the outlets it is shared with. It is built only through the JSON constructor, which
 * copies the arguments unchecked, and ArchiveMetadata is the one settable property.
 */
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.ValueObjects;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.PricePresets;

/// <summary>
/// Stored in the MongoDB collection named after the class, at model version 1.2, with no Redis
/// entry.
/// </summary>
[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = nameof(PricePreset), Version = "1.2")]
public class PricePreset : ICacheableDto, IVersionableDto, IArchiveModel
{
    #region ctor

    [JsonConstructor]
    public PricePreset(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid tenantId,
        string name,
        OrderFormats orderFormat,
        ClientAppTypes clientTypes,
        bool showAsLabelInOrderApps,
        bool hasAvailabilityHours,
        DateTime? deleted,
        IReadOnlyCollection<PricePresetAvailabilityHour> availabilityHours,
        IReadOnlyCollection<PricePresetShareItem> outletShares,
        LocalizedString localizedNames)
    {
        Id = id;
        Created = created;
        Modified = modified;
        TenantId = tenantId;
        Name = name;
        OrderFormat = orderFormat;
        ClientTypes = clientTypes;
        ShowAsLabelInOrderApps = showAsLabelInOrderApps;
        HasAvailabilityHours = hasAvailabilityHours;
        Deleted = deleted;
        AvailabilityHours = availabilityHours;
        OutletShares = outletShares;
        LocalizedNames = localizedNames;
    }
    #endregion ctor

    #region Properties
    public Guid Id { get; }
    public DateTime Created { get; }
    public DateTime Modified { get; }
    public Guid TenantId { get; }
    public string Name { get; }
    public OrderFormats OrderFormat { get; }
    public ClientAppTypes ClientTypes { get; }
    public bool ShowAsLabelInOrderApps { get; }
    public bool HasAvailabilityHours { get; }
    public DateTime? Deleted { get; }
    public LocalizedString LocalizedNames { get; }
    public IReadOnlyCollection<PricePresetAvailabilityHour> AvailabilityHours { get; }
    public IReadOnlyCollection<PricePresetShareItem> OutletShares { get; }

    #endregion

    public IArchiveMetadata ArchiveMetadata { get; set; }
}
