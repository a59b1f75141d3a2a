using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts.V0.Commands.Create;

[ProtoContract]
public class CreateReservationCheckoutCommand
{
    /// <summary>
    /// A deposit, a reservation fee and package lines are all optional, and which combination is
    /// valid is decided by the server.
    /// </summary>
    public CreateReservationCheckoutCommand(
        Guid outletId,
        Guid tenantId,
        Guid reservationId,
        string currency,
        decimal? depositAmount,
        decimal? reservationFee,
        List<PackageLine>? packageLines,
        string? guestEmail,
        string? guestPhone,
        string? languageCode,
        string idempotencyKey)
    {
        OutletId = outletId;
        TenantId = tenantId;
        ReservationId = reservationId;
        // The currency is sent as a plain string and is not checked against any list of known
        // codes here.
        Currency = currency;
        DepositAmount = depositAmount;
        ReservationFee = reservationFee;
        // Package lines hold prepaid products. When they are converted into a check later on, they
        // become PrepaidItem entries.
        PackageLines = packageLines;
        GuestEmail = guestEmail;
        GuestPhone = guestPhone;
        LanguageCode = languageCode;
        IdempotencyKey = idempotencyKey;
    }

    // Parameterless constructor used by ProtoBuf deserialization
    private CreateReservationCheckoutCommand() { }

    /// <summary>Gets the outlet identifier.</summary>
    [ProtoMember(1)]
    public Guid OutletId { get; private set; }

    /// <summary>Gets the tenant identifier.</summary>
    [ProtoMember(2)]
    public Guid TenantId { get; private set; }

    /// <summary>Gets the reservation identifier to link checkout to.</summary>
    [ProtoMember(3)]
    public Guid ReservationId { get; private set; }

    /// <summary>Gets the currency code (e.g., PAB, USD).</summary>
    [ProtoMember(4)]
    public string Currency { get; private set; }

    /// <summary>Gets the deposit amount.</summary>
    [ProtoMember(5)]
    public decimal? DepositAmount { get; private set; }

    /// <summary>Gets the reservation fee.</summary>
    [ProtoMember(6)]
    public decimal? ReservationFee { get; private set; }

    /// <summary>Gets the package line items.</summary>
    [ProtoMember(7)]
    public List<PackageLine>? PackageLines { get; private set; }

    /// <summary>Gets the guest's email address.</summary>
    [ProtoMember(8)]
    public string? GuestEmail { get; private set; }

    /// <summary>Gets the guest's phone number.</summary>
    [ProtoMember(9)]
    public string? GuestPhone { get; private set; }

    /// <summary>Gets the preferred language code.</summary>
    [ProtoMember(10)]
    public string? LanguageCode { get; private set; }

    /// <summary>Gets the idempotency key to prevent duplicate checkouts.</summary>
    [ProtoMember(11)]
    public string IdempotencyKey { get; private set; }
}
