/*
 * Describes one attendee of a checkout (customer, host flag, optional pin, status and confirmation
 * time) as a message contract. Newtonsoft.Json builds it through the public constructor and
 * protobuf-net through the private one.
 */
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Checkouts;

[ProtoContract]
public class CheckoutAttendee : IMessageQueueDto
{
    [JsonConstructor]
    public CheckoutAttendee(Guid id, Guid? companyMemberId, CustomerInfo customer, bool isHost, string? pin, AttendeeStatuses status, DateTime? confirmedAt)
    {
        Id = id;
        CompanyMemberId = companyMemberId;
        Customer = customer;
        IsHost = isHost;
        Pin = pin;
        Status = status;
        ConfirmedAt = confirmedAt;
    }
    
    // ReSharper disable once UnusedMember.Local
    private CheckoutAttendee()
    {
    }

    /// <summary>
    /// Tags 1 to 7 fix the wire layout. Nullable values such as CompanyMemberId, Pin and
    /// ConfirmedAt are left out of the protobuf output when null and read back as null.
    /// </summary>
    [ProtoMember(1)] public Guid Id { get; set; }
    [ProtoMember(2)] public Guid? CompanyMemberId { get; set; }
    [ProtoMember(3)] public CustomerInfo Customer { get; set; }
    [ProtoMember(4)] public bool IsHost { get; set; }
    [ProtoMember(5)] public string? Pin { get; set; }
    [ProtoMember(6)] public AttendeeStatuses Status { get; set; }
    [ProtoMember(7)] public DateTime? ConfirmedAt { get; set; }

    /// <summary>
    /// 1.0 Initial version.
    /// </summary>
    public Version GetDtoVersion()
    {
        return new Version(1, 0);
    }
}
