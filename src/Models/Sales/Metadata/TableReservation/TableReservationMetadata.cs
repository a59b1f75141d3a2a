/*
 * Holds table reservation details: arrival and end times, customer first and last name, email,
 * phone, guest count, reservation id and a free note, each one nullable. The JSON constructor sets
 * all nine at once, and each value also has its own setter, so details can be filled in or
 * corrected one at a time. Equals is not overridden, so two instances compare by reference.
 * GetMetadataType tags it "TableReservation".
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using System;

namespace Weltetor.Wildcat.Shared.Models.Sales.Metadata.TableReservation;

public class TableReservationMetadata : IMetadata
{
    [Newtonsoft.Json.JsonConstructor]
    public TableReservationMetadata(DateTime? reservationArrivalDateTime,
        DateTime? reservationEndDateTime,
        Name? customerFirstName,
        Name? customerLastName,
        EmailAddress? customerEmail,
        string? customerPhone,
        int? guestCount,
        string? reservationId,
        string? customNote)
    {
        ReservationArrivalDateTime = reservationArrivalDateTime;
        ReservationEndDateTime = reservationEndDateTime;
        CustomerFirstName = customerFirstName;
        CustomerLastName = customerLastName;
        CustomerEmail = customerEmail;
        CustomerPhone = customerPhone;
        GuestCount = guestCount;
        ReservationId = reservationId;
        CustomNote = customNote;
    }

    public DateTime? ReservationArrivalDateTime { get; private set; }
    public DateTime? ReservationEndDateTime { get; private set; }
    public Name? CustomerFirstName { get; private set; }
    public Name? CustomerLastName { get; private set; }
    public EmailAddress? CustomerEmail { get; private set; }
    public string? CustomerPhone { get; private set; }
    public int? GuestCount { get; private set; }
    public string? ReservationId { get; private set; }
    public string? CustomNote { get; private set; }

    /// <summary>
    /// The arrival and end times are set independently and never compared with each other.
    /// </summary>
    public void SetReservationArrivalDateTime(DateTime? reservationArrivalDateTime)
    {
        ReservationArrivalDateTime = reservationArrivalDateTime;
    }

    public void SetReservationEndDateTime(DateTime? reservationEndDateTime)
    {
        ReservationEndDateTime = reservationEndDateTime;
    }

    public void SetCustomerFirstName(Name? customerFirstName)
    {
        CustomerFirstName = customerFirstName;
    }

    public void SetCustomerLastName(Name? customerLastName)
    {
        CustomerLastName = customerLastName;
    }

    public void SetCustomerEmail(EmailAddress? customerEmail)
    {
        CustomerEmail = customerEmail;
    }

    public void SetCustomerPhone(string? customerPhone)
    {
        CustomerPhone = customerPhone;
    }

    /// <summary>
    /// Takes a plain int, so unlike the other setters it cannot reset the count to null. Only the
    /// constructor can leave GuestCount null.
    /// </summary>
    public void SetGuestCount(int guestCount)
    {
        GuestCount = guestCount;
    }

    public void SetReservationId(string? reservationId)
    {
        ReservationId = reservationId;
    }

    public void SetCustomNote(string? customNote)
    {
        CustomNote = customNote;
    }

    public string GetMetadataType()
    {
        return "TableReservation";
    }
}
