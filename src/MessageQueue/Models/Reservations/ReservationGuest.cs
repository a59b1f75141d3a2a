/*
 * Holds the guest details nested in Reservation field 13: a name, email and phone value objects, a
 * language code and an optional customer id. All setters are public.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Reservations;

[ProtoContract]
public class ReservationGuest
{
    public ReservationGuest(
        string name,
        EmailAddress email,
        TelephoneNumber phone,
        string languageCode,
        Guid? customerId)
    {
        Name = name;
        Email = email;
        Phone = phone;
        LanguageCode = languageCode;
        CustomerId = customerId;
    }

    public ReservationGuest() { }

    [ProtoMember(1)]
    public string Name { get; set; }

    [ProtoMember(2)]
    public EmailAddress Email { get; set; }

    [ProtoMember(3)]
    public TelephoneNumber Phone { get; set; }

    [ProtoMember(4)]
    public string LanguageCode { get; set; }

    /// <summary>
    /// CustomerId is the only member declared optional.
    /// </summary>
    [ProtoMember(5)]
    public Guid? CustomerId { get; set; }
}
