using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.MongoDb.Abstractions;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.MongoDb.Models.Reservations;

/// <summary>
/// Durable projection of one live table allocation for a reservation.
/// Reservations are stored in local time, not universal time.
/// </summary>
[DatabaseModelProperties(
    DatabaseType.MongoDB,
    CollectionName = "ReservationTableBooking",
    Version = "2.1")]
public class ReservationTableBooking :
    IMongoDbSyncable,
    IArchiveModel
{
    [JsonConstructor]
    public ReservationTableBooking(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid tenantId,
        Guid outletId,
        IReadOnlyCollection<Guid> tableIds,
        DateTime businessDate,
        DateTime? startsAt,
        DateTime? endsAt,
        int partySize,
        string guestName,
        string referenceCode,
        ReservationStatuses status,
        DateTime? deleted,
        long sourceModifiedTicks = 0)
    {
        Id = id;
        Created = created;
        Modified = modified;
        // Zero means no source version was supplied, so the modification time's ticks act as the
        // version.
        SourceModifiedTicks = sourceModifiedTicks == 0 ? modified.Ticks : sourceModifiedTicks;
        TenantId = tenantId;
        OutletId = outletId;
        // A null table list becomes empty so readers never see null.
        TableIds = tableIds ?? [];
        BusinessDate = businessDate;
        StartsAt = startsAt;
        EndsAt = endsAt;
        PartySize = partySize;
        GuestName = guestName;
        ReferenceCode = referenceCode;
        Status = status;
        Deleted = deleted;
    }

    /// <summary>Reservation identifier.</summary>
    public Guid Id { get; }

    /// <summary>UTC domain creation instant.</summary>
    public DateTime Created { get; }

    /// <summary>UTC domain modification instant.</summary>
    public DateTime Modified { get; }

    /// <summary>Monotonic source version used to reject stale asynchronous projection updates.</summary>
    public long SourceModifiedTicks { get; }

    /// <summary>Owning tenant.</summary>
    public Guid TenantId { get; }

    /// <summary>Outlet that owns the reserved tables.</summary>
    public Guid OutletId { get; }

    /// <summary>Tables allocated to the reservation.</summary>
    public IReadOnlyCollection<Guid> TableIds { get; }

    /// <summary>Local, time-free reservation date.</summary>
    public DateTime BusinessDate { get; }

    /// <summary>Optional local start and end times.</summary>
    public DateTime? StartsAt { get; }

    /// <summary>
    /// Optional local end time, paired with StartsAt.
    /// </summary>
    public DateTime? EndsAt { get; }

    /// <summary>Guest count allocated to the joined tables.</summary>
    public int PartySize { get; }

    /// <summary>
    /// Guest name as supplied; not checked here.
    /// </summary>
    public string GuestName { get; }

    /// <summary>
    /// Reference code as supplied; not checked here.
    /// </summary>
    public string ReferenceCode { get; }

    public ReservationStatuses Status { get; }

    /// <summary>UTC deletion instant.</summary>
    public DateTime? Deleted { get; }

    /// <summary>Archive policy metadata deliberately excluded from the DTO constructor.</summary>
    public IArchiveMetadata? ArchiveMetadata { get; set; }
}
