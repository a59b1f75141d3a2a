/*
 * Identifies the guest on a reservation check by name, email, phone and language code, with an
 * optional customer id. It is sent as the Guest member of UpdateReservationCheckCommand.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1;

[ProtoContract]
public class ReservationCheckGuest
{
    public ReservationCheckGuest(string name, string email, string phone, string languageCode, Guid? customerId)
    {
        Name = name;
        Email = email;
        Phone = phone;
        LanguageCode = languageCode;
        CustomerId = customerId;
    }

    private ReservationCheckGuest()
    {
    }

    [ProtoMember(1)]
    public string Name { get; private set; }

    [ProtoMember(2)]
    public string Email { get; private set; }

    [ProtoMember(3)]
    public string Phone { get; private set; }

    [ProtoMember(4)]
    public string LanguageCode { get; private set; }

    /// <summary>
    /// A null is allowed and is left out of the message.
    /// </summary>
    [ProtoMember(5)]
    public Guid? CustomerId { get; private set; }
}
