using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checkouts.V0.Commands.Create;

[ProtoContract]
public class CreateReservationCheckoutCommandResponse
{
    /// <summary>
    /// Total is computed by the server, for example a deposit of 20 plus a fee of 5 would give 25.
    /// Callers should store this value rather than work it out again.
    /// </summary>
    public CreateReservationCheckoutCommandResponse(Guid checkoutId, decimal total)
    {
        CheckoutId = checkoutId;
        Total = total;
    }

    private CreateReservationCheckoutCommandResponse() { }

    /// <summary>Gets or sets the created checkout ID.</summary>
    [ProtoMember(1)]
    public Guid CheckoutId { get; set; }

    /// <summary>Gets or sets the total amount.</summary>
    [ProtoMember(2)]
    public decimal Total { get; set; }
}
