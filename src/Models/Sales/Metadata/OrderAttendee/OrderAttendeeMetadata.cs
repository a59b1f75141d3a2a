/*
 * Immutable attendee details for an order, exposed as IMetadata and rebuilt from JSON through its
 * constructor.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.OrderAttendee;

public class OrderAttendeeMetadata : IMetadata
{
    /// <summary>
    /// The properties are get-only, so Newtonsoft.Json must use this constructor when
    /// deserializing, matching parameter names to JSON property names.
    /// </summary>
    [JsonConstructor]
    public OrderAttendeeMetadata(Guid? companyMemberId, bool isHost, string pin, AttendeeStatuses status,
        DateTime? confirmedAt, CustomerInfo customer)
    {
        CompanyMemberId = companyMemberId;
        IsHost = isHost;
        Pin = pin;
        Status = status;
        ConfirmedAt = confirmedAt;
        Customer = customer;
    }

    public Guid? CompanyMemberId { get; }
    public bool IsHost { get; }
    public string Pin { get; }
    public AttendeeStatuses Status { get; }
    public DateTime? ConfirmedAt { get; }
    public CustomerInfo Customer { get; }

    /// <summary>
    /// Returns a fixed type tag, the same for every instance, whatever the field values.
    /// </summary>
    public string GetMetadataType()
        => "OrderAttendee";
}
