/*
 * Queue model of a reservation. It holds the id, created and modified times, outlet and tenant, a
 * reference code, the business date and optional start and end times. It also holds the status,
 * party size, booking type, guest, booked resources and source, an optional check id and rating,
 * and an optional deletion time. Fields 20 to 31 add company, contact and invoice details, a
 * company link state and the arrival and payment-due times. The constructor does not take these,
 * so they must be set through their public setters. It implements three DTO interfaces and reports
 * version 3.3.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Reservations;

[ProtoContract]
public class Reservation : IMessageQueueDto, IVersionableDto, IDto
{
    public Reservation(
        Guid id,
        DateTime created,
        DateTime modified,
        Guid outletId, 
        Guid tenantId,
        string referenceCode,
        DateTime businessDate,
        DateTime? startsAt,
        DateTime? endsAt,
        ReservationStatuses status, 
        int partySize,
        Guid bookingTypeId,
        ReservationGuest guest, 
        List<ReservationResource> resources, 
        ReservationSources source,
        Guid? checkId,
        ReservationRating? rating,
        DateTime? deleted)
    {
        Id = id;
        Created = created;
        Modified = modified;
        OutletId = outletId;
        TenantId = tenantId;
        ReferenceCode = referenceCode;
        BusinessDate = businessDate;
        StartsAt = startsAt;
        EndsAt = endsAt;
        Status = status;
        PartySize = partySize;
        BookingTypeId = bookingTypeId;
        Guest = guest;
        Resources = resources;
        Source = source;
        CheckId = checkId;
        Rating = rating;
        Deleted = deleted;
    }

    public Reservation() { }

    [ProtoMember(1)]
    public Guid Id { get; set; }

    [ProtoMember(2)]
    public DateTime Created { get; set; }

    [ProtoMember(3)]
    public DateTime Modified { get; set; }

    [ProtoMember(4)]
    public Guid OutletId { get; set; }

    [ProtoMember(5)]
    public Guid TenantId { get; set; }

    [ProtoMember(6)]
    public string ReferenceCode { get; set; }

    [ProtoMember(7)]
    public DateTime BusinessDate { get; set; }

    [ProtoMember(8)]
    public DateTime? StartsAt { get; set; }

    [ProtoMember(9)]
    public DateTime? EndsAt { get; set; }

    [ProtoMember(10)]
    public ReservationStatuses Status { get; set; }

    [ProtoMember(11)]
    public int PartySize { get; set; }

    [ProtoMember(12)]
    public Guid BookingTypeId { get; set; }

    [ProtoMember(13)]
    public ReservationGuest Guest { get; set; }

    [ProtoMember(14)]
    public List<ReservationResource> Resources { get; set; }

    [ProtoMember(15)]
    public ReservationSources Source { get; set; }

    [ProtoMember(16)]
    public Guid? CheckId { get; set; }

    /// <summary>
    /// Field number 17 is not used; protobuf-net matches members by these numbers, so each must
    /// stay stable and unique within the class.
    /// </summary>
    [ProtoMember(18)]
    public ReservationRating? Rating { get; set; }

    [ProtoMember(19)]
    public DateTime? Deleted { get; set; }

    [ProtoMember(20)]
    public string? CompanyName { get; set; }

    [ProtoMember(21)]
    public string? CompanyOrgNo { get; set; }

    [ProtoMember(22)]
    public string? ContactName { get; set; }

    [ProtoMember(23)]
    public string? ContactEmail { get; set; }

    [ProtoMember(24)]
    public string? ContactPhone { get; set; }

    [ProtoMember(25)]
    public string? InvoiceReference { get; set; }

    [ProtoMember(26)]
    public Guid? CoreCompanyId { get; set; }

    [ProtoMember(27)]
    public Guid? CoreCompanyMemberId { get; set; }

    /// <summary>
    /// A non-nullable enum, so a message without field 28 leaves it at the enum's zero value.
    /// </summary>
    [ProtoMember(28)]
    public ReservationCompanyLinkStates CompanyLinkState { get; set; }

    [ProtoMember(29)]
    public bool InvoiceRequested { get; set; }

    [ProtoMember(30)]
    public DateTime? ArrivedAt { get; set; }

    [ProtoMember(31)]
    public DateTime? PaymentDueAt { get; set; }

    /// <summary>
    /// A new Version(3, 3) is built on each call; this class does not derive from BaseEvent, so no
    /// sub-versions are reported.
    /// </summary>
    public Version GetDtoVersion()
    {
        return new Version(3, 3);
    }
}
