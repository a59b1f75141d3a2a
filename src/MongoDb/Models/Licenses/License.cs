/*
 * Immutable MongoDB model of a license. It holds creation and modification times, start and
 * optional end dates, first and last use, a monthly price and a status. It links to a license pool
 * and a license type by id, and carries soft-delete and disable timestamps with an optional
 * reason, a yearly renewal flag and control-unit registration data. JSON deserialization builds it
 * through the annotated constructor, which copies each argument into a get-only property without
 * checks. ArchiveMetadata is the only property that can change afterwards.
 */
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using Weltetor.Wildcat.Shared.ValueObjects;
using System;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Licenses;

/// <summary>
/// Stored in the MongoDB collection named after the class, at model version 1.0. Unlike Outlet and
/// OutletClient, it has no Redis entry.
/// </summary>
[DatabaseModelProperties(DatabaseType.MongoDB, CollectionName = nameof(License), Version = "1.0")]
public class License : ICacheableDto, IVersionableDto, IArchiveModel
{
    #region ctor

    [JsonConstructor]
    public License(
        Guid id,
        string name,
        DateTime created,
        DateTime modified,
        DateTime startDate,
        DateTime? endDate,
        DateTime? firstUsed,
        DateTime? lastUsed,
        Money pricePerMonth,
        LicenseStatus status,
        Guid licensePoolId,
        Guid licenseTypeId,
        DateTime? deleted,
        string? deletedReason,
        DateTime? disabled,
        bool renewYearly,
        LicenseControlUnitRegistrationStatus controlUnitRegistrationStatus,
        ControlUnitData? controlUnitData)
    {
        Id = id;
        Name = name;
        Created = created;
        Modified = modified;
        StartDate = startDate;
        EndDate = endDate;
        FirstUsed = firstUsed;
        LastUsed = lastUsed;
        PricePerMonth = pricePerMonth;
        Status = status;
        LicensePoolId = licensePoolId;
        LicenseTypeId = licenseTypeId;
        Deleted = deleted;
        DeletedReason = deletedReason;
        Disabled = disabled;
        RenewYearly = renewYearly;
        ControlUnitRegistrationStatus = controlUnitRegistrationStatus;
        ControlUnitData = controlUnitData;
    }
    #endregion ctor
    /// <summary>
    /// Leaves every property at its default value: empty Guids, DateTime.MinValue, false, and null
    /// for nullable and reference-typed properties, with the default LicenseStatus and registration
    /// status.
    /// </summary>
    public License()
    {

    }


    #region Properties

    public Guid Id { get; }
    public string Name { get; }
    public DateTime Created { get; }
    public DateTime Modified { get; }
    public DateTime StartDate { get; }
    public DateTime? EndDate { get; }
    public DateTime? FirstUsed { get; }
    public DateTime? LastUsed { get; }
    public Money PricePerMonth { get; }
    public LicenseStatus Status { get; }
    public Guid LicensePoolId { get; }
    public Guid LicenseTypeId { get; }
    public DateTime? Deleted { get; }
    public string? DeletedReason { get; }
    public DateTime? Disabled { get; }
    public bool RenewYearly { get; }
    public LicenseControlUnitRegistrationStatus ControlUnitRegistrationStatus { get; }
    public ControlUnitData? ControlUnitData { get; }
    #endregion

    /// <summary>
    /// The only settable property. Neither constructor assigns it, so it stays null until it is set
    /// after construction.
    /// </summary>
    public IArchiveMetadata ArchiveMetadata { get; set; }
}
