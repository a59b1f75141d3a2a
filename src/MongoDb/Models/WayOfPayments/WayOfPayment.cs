/*
 * Stores a tenant's way of payment in the MongoDB collection "WayOfPayment" at version "1.2", with
 * per-outlet settings and nested sub ways of payment. The two GetAccountIds overloads walk the
 * top-level OutletSettings and then the OutletSettings of each entry in SubWayOfPayments. They
 * merge the ids reported by each settings entry into one set, and the second overload keeps only
 * settings whose OutletId matches.
 */
using System.Text.Json.Serialization;
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.WayOfPayments;

[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = "WayOfPayment", Version = "1.2")]
public class WayOfPayment : IArchiveModel
{
    [JsonConstructor]
    public WayOfPayment(
        Guid id,
        Guid tenantId,
        DateTime created,
        DateTime modified,
        DateTime? deleted,
        string name,
        string displayName,
        PaymentMethodTypes type,
        bool printSignatureReceipt,
        bool overrideAvailabilities,
        IReadOnlyCollection<WayOfPaymentOutletSettings> outletSettings,
        IReadOnlyCollection<SubWayOfPayment> subWayOfPayments,
        CurrencyCode currency)
    {
        Id = id;
        TenantId = tenantId;
        Created = created;
        Modified = modified;
        Deleted = deleted;
        Name = name;
        DisplayName = displayName;
        Type = type;
        PrintSignatureReceipt = printSignatureReceipt;
        OverrideAvailabilities = overrideAvailabilities;
        OutletSettings = outletSettings;
        SubWayOfPayments = subWayOfPayments;
        Currency = currency;
    }

    public Guid Id { get; }

    public Guid TenantId { get; }

    public DateTime Created { get; }

    public DateTime Modified { get; }

    public DateTime? Deleted { get; }

    public string Name { get; }

    public string DisplayName { get; }

    public PaymentMethodTypes Type { get; }

    public bool PrintSignatureReceipt { get; }

    public bool OverrideAvailabilities { get; }

    public IReadOnlyCollection<WayOfPaymentOutletSettings> OutletSettings { get; }

    public IReadOnlyCollection<SubWayOfPayment> SubWayOfPayments { get; }

    public CurrencyCode Currency { get; }

    public IArchiveMetadata? ArchiveMetadata { get; set; }

    /// <summary>
    /// Visits every settings entry at both levels. A null collection at either level is skipped
    /// rather than throwing, and UnionWith collapses repeats. Example: top-level settings give {A,
    /// F} and a sub entry gives {A, P}, so the result is {A, F, P}, three ids. An empty or all-null
    /// structure yields an empty set, never null.
    /// </summary>
    public HashSet<Guid> GetAccountIds()
    {
        // A fresh set is created on each call, so callers may modify the result without affecting
        // this model.
        var accountIds = new HashSet<Guid>();
        if (OutletSettings is not null)
        {
            foreach (var settings in OutletSettings)
            {
                accountIds.UnionWith(settings.GetAccountIds());
            }
        }

        if (SubWayOfPayments is not null)
        {
            foreach (var subWayOfPayment in SubWayOfPayments)
            {
                if (subWayOfPayment.OutletSettings is not null)
                {
                    foreach (var settings in subWayOfPayment.OutletSettings)
                    {
                        accountIds.UnionWith(settings.GetAccountIds());
                    }
                }
            }
        }

        return accountIds;
    }

    /// <summary>
    /// Follows the same walk as the overload above, but filters each settings list to entries whose
    /// OutletId equals outletId before collecting. Only one level of SubWayOfPayments is read. An
    /// outlet with no matching entry gives an empty set.
    /// </summary>
    public HashSet<Guid> GetAccountIds(Guid outletId)
    {
        var accountIds = new HashSet<Guid>();
        if (OutletSettings is not null)
        {
            foreach (var settings in OutletSettings.Where(settings => settings.OutletId == outletId))
            {
                accountIds.UnionWith(settings.GetAccountIds());
            }
        }

        if (SubWayOfPayments is not null)
        {
            foreach (var subWayOfPayment in SubWayOfPayments)
            {
                if (subWayOfPayment.OutletSettings is not null)
                {
                    foreach (var settings in subWayOfPayment.OutletSettings.Where(settings => settings.OutletId == outletId))
                    {
                        accountIds.UnionWith(settings.GetAccountIds());
                    }
                }
            }
        }

        return accountIds;
    }
}
